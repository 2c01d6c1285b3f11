// The space fighter (`space`) and fish catching (`fish`) games: TkswzSceneCtrl, PlayerCtrl on the gyro-turned ARCamera, fighter or fish prefabs.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Common;

public static class SpaceScene
{
    public static void Space() => Build(Scene_TYPE.space);
    public static void Fish() => Build(Scene_TYPE.fish);

    static void Build(Scene_TYPE type)
    {
        // Only this flag separates the two games here: it picks the NPC prefabs, the player
        // bullet, the second hit effect and the extra camera particle effect.
        bool fish = type == Scene_TYPE.fish;
        Common c = Common.Build();
        Program.AimByGyro = true;
        Transform cam = c.main.transform;
        // GyroController writes its own transform's localRotation from the gyro attitude, so it
        // goes on the camera's parent and the camera turns with that rig as its child.
        cam.parent.gameObject.AddComponent<GyroController>();
        c.main.clearFlags = CameraClearFlags.Depth;
        // Motion blur and the skybox start disabled; Hud reports whether they are on and which sky
        // material is shown.
        cam.gameObject.AddComponent<CameraMotionBlur>().enabled = false;
        cam.gameObject.AddComponent<Skybox>().enabled = false;
        if (fish) Common.Add<ParticleSystem>("effect_bigmove", cam);

        // 场景控制：敌机或鱼、出生点、天空盒、黑洞
        var sc = new GameObject("SceneCtrl").AddComponent<TkswzSceneCtrl>();
        sc.scene_type = type;
        // NpcCtrl only attacks when attack is above zero, so Fish and Shark (attack 0) never hurt
        // the player, while a Fighter deals 10 per attack interval.
        Set(sc, "npcPrefabs", fish ? new[] { Npc("Fish", 60, 0, 5), Npc("Shark", 200, 0, 3) }
            : new[] { Npc("Fighter", 100, 10, 8), Npc("Bomber", 150, 15, 5) });
        // Four spawn transforms named Born0 to Born3, spread left, centre, right and low in front
        // of the player.
        Set(sc, "bronpos", new[] { new Vector3(-20, 4, 40), new Vector3(0, 8, 45), new Vector3(20, 4, 40), new Vector3(0, -4, 35) }
            .Select((p, i) => { var t = new GameObject("Born" + i).transform; t.position = p; return t; }).ToArray());
        // Three materials named sky0 to sky2 with a null shader; Hud prints the active one's name.
        Set(sc, "skyboxMaterials", Enumerable.Range(0, 3).Select(i => new Material((Shader)null) { name = "sky" + i }).ToArray());
        Set(sc, "skyboxTextures", Tex("space", 3));
        Set(sc, "nguiCamer", c.ui);
        var hole = new GameObject("BlackHole");
        Common.Add<MeshRenderer>("c", hole.transform);
        sc.BlackHoldePrefab = Host.Prefab(hole);

        // 玩家：子弹、准星、受伤和护盾效果
        var pc = new GameObject("Player").AddComponent<PlayerCtrl>();
        Set(pc, "bulletPrefab", fish ? Effect("FishBullet") : Bullet<TK_BulletCtrl>("Bullet", 6));
        Set(pc, "bulletFollowPrefab", Bullet<TK_FollowBulletCtrl>("FollowBullet", 3));
        Transform pos = new GameObject("BulletPos").transform, cross = new GameObject("CrossPoint").transform;
        // SetParent with worldPositionStays false makes the local positions below relative to the
        // camera: the muzzle sits 1 below and 1 ahead, the cross point 60 ahead on the view axis.
        pos.SetParent(cam, false);
        pos.localPosition = new Vector3(0, -1, 1);
        cross.SetParent(cam, false);
        cross.localPosition = new Vector3(0, 0, 60);
        Set(pc, "bulletPos", pos);
        Set(pc, "CrossPoint", cross);
        Set(pc, "uCamera", c.ui);
        Set(pc, "myUIPoint", c.zx.transform);
        // A LayerMask value of 1 sets only bit 0, the Default layer.
        Set(pc, "layerList", (LayerMask)1);
        Set(pc, "hitMonsterEffcet", Effect("HitEffect"));
        if (fish) Set(pc, "hitMonsterEffcet1", Effect("HitNet"));
        pc.breakTexList = Tex("break", 3);
        pc.msZX = c.zx;
        // The wave starts at half scale, grows to double and fades to alpha 0; both tweens stay
        // disabled until TK_WavesView.Show resets and enables them.
        TweenScale ws = Common.Add<TweenScale>("Waves", c.uiRoot);
        ws.gameObject.AddComponent<UITexture>();
        ws.from = Vector3.one * 0.5f; ws.to = Vector3.one * 2; ws.enabled = false;
        TweenAlpha wa = ws.gameObject.AddComponent<TweenAlpha>();
        wa.to = 0; wa.enabled = false;
        Set(pc, "waves", ws.gameObject.AddComponent<TK_WavesView>());
        RawImage shield = Common.Add<RawImage>("Shield", c.uiRoot);
        // The shield stays hidden until RawImageAnimation.Play enables it and cycles its four
        // textures.
        shield.enabled = false;
        var sa = shield.gameObject.AddComponent<RawImageAnimation>();
        Set(sa, "m_Textures", Tex("shield", 4));
        Set(pc, "shieldEffect", sa);

        // 金币提示飞向分数
        var tip = Common.Add<UITipView>("UITipView", c.uiRoot);
        // Tips take the name GoldTip, which Hud matches by prefix to count live tips.
        Set(tip, "goldTipPrefab", Host.Prefab(new GameObject("GoldTip", typeof(UILabel))));
        Set(tip, "uCamera", c.ui);
        Set(tip, "goldTarget", c.hud.scoreLabel.transform);
        Program.Hud = Hud;
    }

    /// <summary>
    /// Each NPC gets the npc tag and a 6x4x6 box collider; its stats are written into fields by
    /// name.
    /// </summary>
    static GameObject Npc(string name, int hp, int attack, float speed)
    {
        var g = new GameObject(name) { tag = "npc" };
        g.AddComponent<BoxCollider>().size = new Vector3(6, 4, 6);
        var n = g.AddComponent<NpcCtrl>();
        n.MaxHP = hp;
        Set(n, "attack", attack);
        Set(n, "speed", speed);
        return Host.Prefab(g);
    }

    /// <summary>
    /// The collider's length runs along z, and the hit effect is named after the bullet, e.g.
    /// Bullet gives BulletHit.
    /// </summary>
    static GameObject Bullet<T>(string name, float length) where T : Component
    {
        var g = new GameObject(name);
        g.AddComponent<BoxCollider>().size = new Vector3(1, 1, length);
        Set(g.AddComponent<T>(), "hitEffect", Effect(name + "Hit"));
        return Host.Prefab(g);
    }

    static void Hud()
    {
        Common.PrintHud();
        PlayerCtrl p = PlayerCtrl.Instance;
        TkswzSceneCtrl s = TkswzSceneCtrl.Instance;
        // Prints nothing beyond the common HUD until both the player and the scene controller
        // exist.
        if (p == null || s == null) return;
        Camera cam = Camera.main;
        Skybox sky = cam.GetComponent<Skybox>();
        // The level index is 0-based, so currLevelIndex 0 prints as level 1.
        Console.WriteLine("level " + ((int)Get(s, "currLevelIndex") + 1) + " | gun " + Get(p, "currWeaponIndex") + " | shield " + ((bool)Get(p, "isShield") ? "on" : "off")
            + " | sky " + (sky.enabled ? sky.material.name : "-") + " | blur " + (cam.GetComponent<CameraMotionBlur>().enabled ? "on" : "off")
            + " | camera z " + cam.transform.localPosition.z.ToString("0") + " | gyro " + (cam.transform.parent.GetComponent<GyroController>().enabled ? "on" : "off")
            + " | gold tips " + Host.Objects.Count(g => g.name.StartsWith("GoldTip")) + " | gun shakes " + ReciveBluetooth.Instance.link.Received.Count);
    }
}
