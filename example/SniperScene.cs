/*
 * Builds the sniper scene, or with wow set its machine-gun variant, on top of Common.Build. It
 * adds a ground box, a camera rig that SniperMove walks between three stands, and four rows of
 * enemy spots. A PlayerController is wired to the cameras, labels, scope tweens, effects and enemy
 * prefabs. Wow lowers damage from 500 to 50 and adds two boxes of four frozen pieces; both modes
 * place two buckets, and Hud extends the common line.
 */
using System;
using System.Linq;
using UnityEngine;
using static Common;

/// <summary>The sniper game (`sniper`) and its machine-gun mode (`wow`).</summary>
public static class SniperScene
{
    public static void Sniper() => Build(false);
    public static void Wow() => Build(true);

    static void Build(bool wow)
    {
        Common c = Common.Build();
        Transform r = c.uiRoot;
        var ground = new GameObject("Ground", typeof(BoxCollider)) { tag = "gound" };
        // The ground's top is at y 0 and it covers z -50 to 150.
        ground.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 50);
        ground.GetComponent<BoxCollider>().size = new Vector3(200, 1, 200);

        // 玩家沿站点移动：ARCamera 带着主相机
        Transform rig = c.main.transform.parent;
        rig.position = new Vector3(0, 1.6f, 0);
        SniperMove move = rig.gameObject.AddComponent<SniperMove>();
        // Stands sit at z 10, 20 and 30 at eye height 1.6, named stand1 to stand3. They have no
        // parent, so these are world positions.
        move.points = new[] { new Vector3(0, 1.6f, 10), new Vector3(6, 1.6f, 20), new Vector3(0, 1.6f, 30) }
            .Select((p, i) => Point("stand" + (i + 1), p, null).transform).ToArray();

        // 敌人站点：POS（开局），positions2（站点1），POS1（站点2），positions3（站点3）
        Stands("POS", "POS", 40);
        GameObject[] p2 = Stands("P2_", null, 50);
        Stands("POS1_", "POS1", 60);
        GameObject[] p3 = Stands("P3_", null, 70);

        PlayerController pc = r.gameObject.AddComponent<PlayerController>();
        pc.isWOW = wow;
        pc.demage = wow ? 50 : 500;
        pc.maxSeconds = 300;
        pc.mainCamera = c.main;
        pc.uCamera = c.ui;
        pc.zx = c.zx.gameObject;
        pc.positions2 = p2;
        pc.positions3 = p3;
        pc.timeTX = Common.Add<UILabel>("Time", r);
        pc.shootSound = pc.gameObject.AddComponent<AudioSource>();
        pc.shootSound.clip = new AudioClip { name = "snipe" };
        pc.breakTexList = Tex("break", 2);
        pc.hitMonsterEffcet = Effect("hitMonster");
        pc.hitMonsterEffcetGround = Effect("hitGround");
        pc.bmob = Effect("bmob");
        pc.jjEnemy = new[] { Enemy("jjEnemy0"), Enemy("jjEnemy1") };
        pc.jjBullet = Host.Prefab(new GameObject("jjBullet", typeof(JJBulletPlayer))).GetComponent<JJBulletPlayer>();
        pc.shootpos = Point("shootpos", new Vector3(0.3f, -0.3f, 0.5f), c.main.transform).transform;
        MeshRenderer gunFire = Point("gunFire", new Vector3(0, -0.2f, 0.6f), c.main.transform).AddComponent<MeshRenderer>();
        gunFire.enabled = false;
        // A single renderer, which Hud looks up by the name gunFire.
        Set(pc, "gunFireRender", new[] { gunFire });
        Set(pc, "uiTexturesList", Tex("fire", 4));
        Set(pc, "skillIcon", Common.Add<UnityEngine.UI.Image>("SkillIcon", r));
        Set(pc, "iconImage", new[] { new Sprite { name = "smallgun" }, new Sprite { name = "biggun" } });

        // 瞄准镜：背景淡入淡出、镜片缩放，开枪后都上跳再回位
        pc.sightBG = Common.Add<UISprite>("SightBG", r);
        pc.sightBG.alpha = 0;
        pc.sightBG.gameObject.AddComponent<TweenAlpha>().enabled = false;
        pc.sightBG.gameObject.AddComponent<TweenPosition>().enabled = false;
        pc.sight = Common.Add<UISprite>("Sight", r);
        pc.sight.alpha = 0;
        TweenScale ts = pc.sight.gameObject.AddComponent<TweenScale>();
        TweenPosition tp = pc.sight.gameObject.AddComponent<TweenPosition>();
        // All four scope tweens last 0.3 s and start disabled.
        foreach (UITweener t in new UITweener[] { pc.sightBG.GetComponent<TweenAlpha>(), pc.sightBG.GetComponent<TweenPosition>(), ts, tp })
        {
            t.duration = 0.3f;
            t.enabled = false;
        }
        ts.onFinished.Add(pc.onSightFinishScale);
        tp.onFinished.Add(pc.onSightPositionChanged);

        // Starts invisible and fades from 1 to 0 over 3 s once enabled. Hud finds it by name and
        // shows its text only while alpha is above 0.01.
        TweenAlpha jump = Common.Add<TweenAlpha>("jump", r);
        jump.gameObject.AddComponent<UILabel>().alpha = 0;
        jump.enabled = false;
        jump.from = 1;
        jump.to = 0;
        jump.duration = 3;

        for (int i = 0; i < 2; i++)
            Block("Bucket", "Bucket", new Vector3(i == 0 ? -9 : 9, 0.5f, 25));
        if (wow)
            for (int i = 0; i < 2; i++)
            {
                GameObject box = Block("Box", "Box", new Vector3(i == 0 ? -6 : 6, 0.5f, 12));
                Rigidbody rb = box.AddComponent<Rigidbody>();
                rb.useGravity = false;
                rb.mass = 20;
                for (int k = 0; k < 4; k++)
                {
                    // The pieces form a 2 by 2 grid: k % 2 and k / 2 each give 0 or 1, which are
                    // shifted by -0.5 and halved, giving offsets of ±0.25. For example, k 3 gives
                    // (0.25, 0, 0.25), and SetParent keeps that world position.
                    GameObject piece = Block("piece" + k, "Untagged", box.transform.position + new Vector3(k % 2 - 0.5f, 0, k / 2 - 0.5f) * 0.5f);
                    piece.transform.SetParent(box.transform, true);
                    piece.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
                    piece.GetComponent<BoxCollider>().enabled = false;
                    Rigidbody pr = piece.AddComponent<Rigidbody>();
                    pr.isKinematic = true;
                    pr.useGravity = false;
                    // Pieces have disabled colliders and kinematic, fully frozen bodies.
                    pr.constraints = RigidbodyConstraints.FreezeAll;
                }
            }
        Program.Hud = () => Hud(pc, move);
    }

    static GameObject Point(string name, Vector3 p, Transform parent)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = p;
        return g;
    }

    /// <summary>
    /// A null tag leaves the object's default tag.
    /// </summary>
    static GameObject[] Stands(string name, string tag, float z) =>
        Enumerable.Range(0, 5).Select(i => { GameObject g = Point(name + i, new Vector3(-8 + 4 * i, 0, z), null); if (tag != null) g.tag = tag; return g; }).ToArray();

    static GameObject Block(string name, string tag, Vector3 p)
    {
        GameObject g = Point(name, p, null);
        g.tag = tag;
        g.AddComponent<BoxCollider>();
        return g;
    }

    // 敌兵：面向玩家，射击动画的事件 Show/Close 带来伤害
    static GameObject Enemy(string name)
    {
        var g = new GameObject(name, typeof(Animator), typeof(JJEnemyController), typeof(ShootAnimation), typeof(BoxCollider)) { tag = "NPC" };
        g.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
        // The box spans y 0 to 2 with a 1 by 1 footprint.
        g.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        g.GetComponent<JJEnemyController>().attackInterval = 2;
        g.GetComponent<ShootAnimation>().effect = Point("fire", new Vector3(0, 1.4f, 0.5f), g.transform).AddComponent<ParticleSystem>();
        g.GetComponent<Animator>().AddClip("shoot", "Shoot", 1f, false, "0.3:Show", "0.6:Close");
        return Host.Prefab(g);
    }

    static void Hud(PlayerController pc, SniperMove move)
    {
        Common.PrintHud();
        UILabel jump = GameObject.Find("jump").GetComponent<UILabel>();
        // Muzzle reads the gunFire renderer. Buckets and boxes are found by tag among active
        // objects, with buckets counted and boxes listed by name.
        Console.WriteLine("jump: " + (jump.alpha > 0.01f ? jump.text : "-") + " | gun " + pc.gun_type + " | fov " + pc.mainCamera.fieldOfView.ToString("0.#")
            + " | stand " + move._Length + (move.isMoving ? " (walking)" : "") + " | ammo " + pc.firstAmmo_cur + "/" + pc.secondAmmo_cur + " | reloads " + pc.recordNum
            + " | muzzle " + (GameObject.Find("gunFire").GetComponent<MeshRenderer>().enabled ? "on" : "off")
            + " | buckets " + GameObject.FindGameObjectsWithTag("Bucket").Length + " | boxes " + string.Join(",", GameObject.FindGameObjectsWithTag("Box").Select(b => b.name)));
    }
}
