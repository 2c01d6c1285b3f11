/*
 * xUnit tests drive scenes and single components through Host: they load a scene or a setup
 * lambda, advance by frames or seconds, and check the resulting objects. Parallel runs are turned
 * off for the whole assembly because Output replaces the process-wide Console.Out, and the tests
 * also share the scene that Host holds. Each test checks one behaviour: a logged parse error,
 * animator keys, a timed destroy, particle looping, muzzle-flash frames, or bullet lifetime.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
    /// <summary>
    /// Replaces Console.Out with a StringWriter while run executes, then returns the captured text.
    /// The finally block restores the previous writer even if run throws, so one failing test
    /// cannot leave the console redirected for later tests.
    /// </summary>
    static string Output(Action run)
    {
        TextWriter old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { run(); } finally { Console.SetOut(old); }
        return w.ToString();
    }

    [Fact]
    public void LoaderLoadsScene1AndLogsABadId()
    {
        // The bad id "abc" must only show up as a FormatException in the captured log, not as a
        // thrown exception. One second later the scene holding the "mine" object must be loaded
        // anyway.
        string log = Output(() =>
        {
            Host.Load(LoaderScenes.Loader);
            UnityEngine.Object.FindObjectOfType<SYLANIX_Test>().EnterGame("abc");
            Host.Run(1);
        });
        Assert.Contains("FormatException", log);
        Assert.NotNull(GameObject.Find("mine"));
    }

    [Fact]
    public void PreviewKeysStartTheirClips()
    {
        Host.Load(LoaderScenes.Preview);
        Animator anim = GameObject.Find("Monster").GetComponent<Animator>();
        Host.Step();
        // After each key press, one frame must leave layer 0 in the paired state. The state name
        // doubles as the assertion message, so a failure says which clip did not start.
        foreach (var (key, state) in new[] { (KeyCode.A, "Idle"), (KeyCode.B, "Attack"), (KeyCode.C, "Die"), (KeyCode.D, "Hit") })
        {
            Host.Key(key);
            Host.Step();
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName(state), state);
        }
    }

    [Fact]
    public void DestoryObjectGoesTwoSecondsAfterItsFirstFrame()
    {
        GameObject go = null;
        // The 1.9 s and following 0.2 s runs fall either side of the two-second mark.
        // Assert.True(go) relies on UnityEngine.Object's bool conversion, which turns false once
        // the object is destroyed.
        Host.Load(() => go = new GameObject("fx", typeof(MsDestoryObject)));
        Host.Run(1.9f);
        Assert.True(go);
        Host.Run(0.2f);
        Assert.False(go);
    }

    [Fact]
    public void ParticleLoopSetOnChildrenOnlyInactiveIncluded()
    {
        // The hierarchy is root, then c, then h, and h is inactive. With LoopControler set to
        // false, the test expects the root's own system to keep looping while both children,
        // including the inactive one, stop.
        ParticleSystem own = null, child = null, hidden = null;
        Host.Load(() =>
        {
            var root = new GameObject("fire", typeof(ParticleSystem));
            own = root.GetComponent<ParticleSystem>();
            var c = new GameObject("c", typeof(ParticleSystem));
            c.transform.SetParent(root.transform);
            child = c.GetComponent<ParticleSystem>();
            var h = new GameObject("h", typeof(ParticleSystem));
            h.transform.SetParent(c.transform);
            h.SetActive(false);
            hidden = h.GetComponent<ParticleSystem>();
            root.AddComponent<Switch_ParticleLoop_OnOff>().LoopControler = false;
        });
        Assert.True(own.loop);
        Assert.False(child.loop);
        Assert.False(hidden.loop);
    }

    [Fact]
    public void GunFireShowsEachTextureOnBothRenderersThenHides()
    {
        SYLANIX_GunFireFrameAnimation fire = null;
        MeshRenderer a = null, b = null;
        var tex = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };
        Host.Load(() =>
        {
            var go = new GameObject("muzzle", typeof(MeshRenderer));
            var c = new GameObject("child", typeof(MeshRenderer));
            c.transform.SetParent(go.transform);
            a = go.GetComponent<MeshRenderer>();
            b = c.GetComponent<MeshRenderer>();
            fire = go.AddComponent<SYLANIX_GunFireFrameAnimation>();
            // Two one-pixel textures give two frames. Both renderers show the first one at once
            // and the second after one step, and both are disabled two steps later.
            Common.Set(fire, "m_Textures", tex);
        });
        fire.StartPlayShootFire();
        Assert.True(a.enabled && b.enabled);
        Assert.Same(tex[0], a.material.mainTexture);
        Assert.Same(tex[0], b.material.mainTexture);
        Host.Step();
        Assert.Same(tex[1], b.material.mainTexture);
        Host.Step(2);
        Assert.False(a.enabled || b.enabled);
    }

    [Fact]
    public void MsBulletFliesAndGoesAfterHalfASecondOrOnAMask()
    {
        GameObject bullet = null, second = null;
        Host.Load(() =>
        {
            // The first bullet starts at the origin with nothing ahead of it. The second starts at
            // x=100, with a trigger tagged bulletMask 4 units ahead on z. After one step the
            // second is gone and the first has passed z=3. The first is removed only once its half
            // second runs out.
            bullet = new GameObject("bullet", typeof(BoxCollider), typeof(MsBullet));
            second = new GameObject("bullet2", typeof(BoxCollider), typeof(MsBullet));
            second.transform.position = new Vector3(100, 0, 0);
            var wall = new GameObject("wall", typeof(BoxCollider)) { tag = "bulletMask" };
            wall.transform.position = new Vector3(100, 0, 4);
            wall.GetComponent<BoxCollider>().isTrigger = true;
        });
        Host.Step();
        Assert.True(bullet.transform.position.z > 3);
        Assert.False(second);
        Host.Run(0.5f);
        Assert.False(bullet);
    }
}
