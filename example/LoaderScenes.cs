/*
 * Defines two small scenes. Loader registers MsScene.Ms under index 1 with Host and adds a
 * SYLANIX_Test object. Preview places a camera five units back and a monster with four clips, of
 * which only Die gets the true flag.
 */
using UnityEngine;

/// <summary>The scene loader and the animation preview.</summary>
public static class LoaderScenes
{
    public static void Loader()
    {
        Host.Register(1, MsScene.Ms);
        new GameObject("Loader", typeof(SYLANIX_Test));
    }

    public static void Preview()
    {
        var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 1, -5);
        var model = new GameObject("Monster", typeof(Animator), typeof(MonsterControl));
        Animator anim = model.GetComponent<Animator>();
        anim.AddClip("Idle", "Idle", 1f, false);
        anim.AddClip("Attack", "Attack", 1f, false);
        anim.AddClip("Die", "Die", 1.5f, true);
        anim.AddClip("Hit", "Hit", 0.5f, false);
    }
}
