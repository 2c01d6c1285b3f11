// The monster hunt (ms, 3 zones) and zombie (ss, 5 zones) scenes: the player rig, the zones with their born
// points, a bucket, and three monster prefabs (near, far with bullets, fire).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using static Common;

public static class MsScene
{
    public static void Ms() => Build(MsCreatMonster.SceneType.ms);
    public static void Ss() => Build(MsCreatMonster.SceneType.ss);

    public static void Build(MsCreatMonster.SceneType type)
    {
        Common c = Common.Build();
        bool ms = type == MsCreatMonster.SceneType.ms;
        // The ms scene has 3 zones and ss has 5; the zone loop, the move points and the
        // regionNBornPoints fields all follow this count.
        int zones = ms ? 3 : 5;
        // This Box centers the collider at the position, so the top is at y 0 and z runs from -50
        // to 350. That covers the fifth zone at z 240 and its born points near z 260.
        Box("Ground", null, new Vector3(0, -0.5f, 150), new Vector3(200, 1, 400), "gound", 0);

        // 玩家：父物体带寻路，子物体上是 MsManager 和关卡（MsCreatMonster），主摄像机在其下 1.5 米高
        var rig = new GameObject("Player");
        rig.AddComponent<NavMeshAgent>().speed = 10;
        Transform me = Child("MsManager", rig.transform, Vector3.zero), cam = c.main.transform;
        c.main.transform.parent.SetParent(me, false);
        // ARCamera, the main camera's parent from Common.UI, moves under MsManager and up 1.5, so
        // the view follows the rig.
        c.main.transform.parent.localPosition = new Vector3(0, 1.5f, 0);
        me.gameObject.AddComponent<LineRenderer>().enabled = false;
        MsManager m = me.gameObject.AddComponent<MsManager>();
        // CrossPoint sits 10 units ahead on the camera's forward axis.
        m.CrossPoint = Child("CrossPoint", cam, new Vector3(0, 0, 10));
        m.myUIPoint = Common.Add<UISprite>("myUIPoint", c.uiRoot).transform;
        m.layerList = 1;
        m.breakTexList = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };
        m.hitMonsterEffcet = Effect("HitMonster");
        m.hitMonsterEffcet2 = Effect("HitGround");
        var muzzle = new MeshRenderer[2];
        for (int i = 0; i < 2; i++)
        {
            // Muzzle0 sits at x -0.3 and Muzzle1 at x 0.3, both below and in front of the view.
            muzzle[i] = Child("Muzzle" + i, cam, new Vector3(i * 0.6f - 0.3f, -0.4f, 1)).gameObject.AddComponent<MeshRenderer>();
            muzzle[i].enabled = false;
        }
        Set(m, "uiList", muzzle);
        Set(m, "uiTexturesList", Tex("fire", 3));
        Set(m, "m_RadarView", c.hud.radarView);
        // The level controller sits on the same object as MsManager, and its sceneType is set
        // right after it is added.
        MsCreatMonster cm = me.gameObject.AddComponent<MsCreatMonster>();
        cm.sceneType = type;
        // 大枪火焰判定框（魔兽场景）；丧尸场景没有，大枪改为两发射击
        if (ms)
        {
            // As a child of the camera, this box turns with the view. Its center 12 ahead with
            // depth 24 covers 0 to 24 ahead over a 10 by 10 cross-section, and it stays disabled
            // on layer 2.
            BoxCollider fire = Box("fireHitpoint", cam, new Vector3(0, 0, 12), new Vector3(10, 10, 24), "Untagged", 2);
            fire.isTrigger = true;
            fire.enabled = false;
            fire.gameObject.AddComponent<MsPlayerHitpoint>().demage = 100;
            m.fireHitpoint = fire.gameObject;
        }
        // A 4-unit trigger is raised by 1 so it spans y -1 to 3 around the rig, and it moves with
        // the player.
        BoxCollider mine = Box("mine", rig.transform, Vector3.zero, Vector3.one * 4, "target", 2);
        mine.center = Vector3.up;
        mine.isTrigger = true;

        // 怪物
        BoxCollider shot = Box("MonsterBullet", null, Vector3.zero, Vector3.one * 2, "Untagged", 2);
        shot.isTrigger = true;
        MsMonsterBullet bullet = shot.gameObject.AddComponent<MsMonsterBullet>();
        Host.Prefab(shot.gameObject);
        // The arguments after the name are HP, damage, attack distance, attack interval, hit ID
        // and attack audio ID. The die audio ID is one higher, so near uses 13 and 14, far 15 and
        // 16, and fire 18 and 19.
        MsMonster near = Monster("Near", 40, 5, 3, 2, 2, 13, "0.4:NearAttack", "0.7:NearAttack_reset");
        MsMonster far = Monster("Far", 20, 5, 15, 3, 0, 15, "0.5:FarAttack");
        far.monsterType = MsMonster.MONSTER_TYPE.far;
        far.msBullet = bullet;
        far.shootPos = Child("ShootPos", far.transform, new Vector3(0, 1, 1));
        MsMonster fireOne = Monster("Fire", 60, 8, 5, 2.5f, 1, 18, "0.3:FireAttack", "0.9:FireAttack1");
        Transform sw = Child("FireEffect", fireOne.transform, new Vector3(0, 1, 1));
        // The flame is a child of FireEffect, which carries the switch component.
        sw.gameObject.AddComponent<Switch_ParticleLoop_OnOff>().LoopControler = false;
        fireOne.fire = Child("Flame", sw, Vector3.zero).gameObject.AddComponent<ParticleSystem>();

        // 关卡：区域 0 在原点，之后每 60 米一个区域，各有 3 个出生点
        cm.monsterPrefList = new[] { near, far, fireOne };
        // Zone 0 has no move point, so there are zones - 1 of them; for ms these are Zone1 at z 60
        // and Zone2 at z 120.
        var moves = new Transform[zones - 1];
        for (int z = 0; z < zones; z++)
        {
            Transform zone = Child("Zone" + z, null, new Vector3(0, 0, 60 * z));
            if (z > 0) moves[z - 1] = zone;
            var born = new Transform[3];
            // Local offsets are (-8, 0, 18), (0, 0, 20) and (8, 0, 18), so Zone2's middle point is
            // at z 140.
            for (int i = 0; i < 3; i++) born[i] = Child("Born" + i, zone, new Vector3(8 * i - 8, 0, i == 1 ? 20 : 18));
            Set(cm, "region" + (z + 1) + "BornPoints", born);
        }
        Set(cm, "movePoints", moves);

        // The collider, centered at y 0.75 with height 1.5, rests from y 0 to 1.5.
        BoxCollider bucket = Box("Bucket", null, new Vector3(4, 0.75f, 10), new Vector3(1, 1.5f, 1), "Bucket", 0);
        MS_Bucket b = bucket.gameObject.AddComponent<MS_Bucket>();
        Set(b, "explodePrefab", Effect("Explode"));
        Set(b, "radius", 6f);
        // The lambda keeps this build's Common and rig for the hud command.
        Program.Hud = () => Print(c, rig.transform);
    }

    // hud: the common line, then the player's numbers and each live monster (state, distance to the player)
    static void Print(Common c, Transform rig)
    {
        Common.PrintHud();
        MsManager p = MsManager.msManager;
        // A missing last sound prints empty, and gun hits counts what the Bluetooth link has
        // received. The flash column lists the names of enabled TweenAlpha components, such as
        // Common's hpDemage tweens.
        Console.WriteLine("guide " + (c.guide.guidePanel.activeSelf ? "on" : "off") + " | HP " + p.curHP + "/" + p.maxHP
            + " | ammo " + p.firstAmmo_cur + " | sound " + c.audio.myAudio.lastPlayed?.name + " | gun " + p.gun_type + " | gun hits " + c.bluetooth.link.Received.Count
            + " | player z " + rig.position.z.ToString("0") + " | flash "
            + string.Join(" ", Host.Objects.SelectMany(g => g.GetComponents<TweenAlpha>()).Where(t => t.enabled).Select(t => t.name)));
        // Lists each object carrying MsMonster with "(Clone)" removed, its animator state or "-",
        // and its distance to the rig in whole units.
        Console.WriteLine("monsters: " + string.Join(", ", Host.Objects.Select(g => g.GetComponent<MsMonster>()).Where(x => x != null)
            .Select(x => x.name.Replace("(Clone)", "") + " " + (x.GetComponent<Animator>().StateName ?? "-") + " "
            + Vector3.Distance(x.transform.position, rig.position).ToString("0"))));
    }

    static MsMonster Monster(string name, int hp, int demage, float dist, float interval, int hitID, int audio, params string[] events)
    {
        var g = new GameObject(name) { tag = "npc" };
        g.AddComponent<NavMeshAgent>();
        g.AddComponent<NavMeshObstacle>();
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.center = Vector3.up;
        box.size = new Vector3(1.5f, 2, 1.5f);
        Animator a = g.AddComponent<Animator>();
        a.AddClip("isWalk", "Walk", 1, false);
        a.AddClip("isAttack", "Attack", 1, false, events);
        a.AddClip("isDie", "Die", 1.5f, true);
        MsMonster mon = g.AddComponent<MsMonster>();
        mon.curHP = hp;
        mon.myDemage = demage;
        mon.attackDistance = dist;
        mon.attackTimeInterval = interval;
        mon.audioID_attack = audio;
        mon.audioID_die = audio + 1;
        // 攻击判定框：朝前伸到攻击距离
        BoxCollider hit = Box("Hitpoint", g.transform, new Vector3(0, 1, dist / 2), new Vector3(dist, 2, dist), "Untagged", 2);
        hit.isTrigger = true;
        hit.enabled = false;
        hit.gameObject.AddComponent<MsMonsterHitpoint>().hitID = hitID;
        Transform burn = Child("BeFire", g.transform, Vector3.up);
        // The burning effect child starts hidden and is passed to a private field.
        burn.gameObject.SetActive(false);
        Set(mon, "hitMonsterFireEffcet", burn.gameObject);
        Host.Prefab(g);
        return mon;
    }

    static Transform Child(string name, Transform parent, Vector3 pos)
    {
        Transform t = new GameObject(name).transform;
        // With worldPositionStays false pos is local; with a null parent it is also the world
        // position.
        t.SetParent(parent, false);
        t.localPosition = pos;
        return t;
    }

    static BoxCollider Box(string name, Transform parent, Vector3 pos, Vector3 size, string tag, int layer)
    {
        Transform t = Child(name, parent, pos);
        t.gameObject.tag = tag;
        t.gameObject.layer = layer;
        BoxCollider b = t.gameObject.AddComponent<BoxCollider>();
        b.size = size;
        return b;
    }
}
