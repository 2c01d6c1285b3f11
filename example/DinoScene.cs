// The dinosaur game (`dino`): the player rig, SYLANIX_SceneCtrl with its four regions, the bucket and the dinosaur prefabs.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using static Common;

public static class DinoScene
{
    /// <summary>
    /// Common.Build runs first because the rig below reparents its camera and uses its objects.
    /// </summary>
    public static void Build()
    {
        Common c = Common.Build();

        // 玩家：父物体带 NavMeshAgent，子物体带 SYLANIX_PlayerCtrl，主摄像机在其下
        var rig = new GameObject("Player", typeof(NavMeshAgent));
        NavMeshAgent agent = rig.GetComponent<NavMeshAgent>();
        agent.speed = 10;
        agent.enabled = false;
        SYLANIX_PlayerCtrl pc = Common.Add<SYLANIX_PlayerCtrl>("PlayerCtrl", rig.transform);
        pc.transform.localPosition = new Vector3(0, 1.6f, 0);
        pc.gameObject.AddComponent<LineRenderer>().enabled = false;
        // The main camera's parent is the ARCamera object from Common.UI. Moving it under
        // PlayerCtrl with worldPositionStays false puts the camera 1.6 up the rig, so it follows
        // the player.
        c.main.transform.parent.SetParent(pc.transform, false);
        Transform cam = c.main.transform;
        pc.CrossPoint = new GameObject("CrossPoint").transform;
        pc.CrossPoint.SetParent(cam, false);
        // CrossPoint sits 20 units straight ahead along the camera's forward axis.
        pc.CrossPoint.localPosition = new Vector3(0, 0, 20);
        pc.zxUI = c.zx.transform;
        pc.layerList = 1;
        pc.hitMonsterEffcet = Effect("HitBlood");
        pc.hitMonsterEffcet2 = Effect("HitGround");
        pc.breakTexList = Tex("break", 3);

        // 枪口火焰：自身和子物体各一个渲染器
        MeshRenderer fire = Common.Add<MeshRenderer>("GunFire", cam);
        fire.transform.localPosition = new Vector3(0.3f, -0.3f, 1);
        fire.enabled = false;
        Common.Add<MeshRenderer>("GunFire1", fire.transform).enabled = false;
        var fireAnim = fire.gameObject.AddComponent<SYLANIX_GunFireFrameAnimation>();
        // Set writes private fields by name through reflection; the frame textures here are fire0
        // to fire2.
        Set(fireAnim, "m_Textures", Tex("fire", 3));
        Set(pc, "m_GunFireFrameAnimation", fireAnim);
        Set(pc, "scecondGunFire", Common.Add<MeshRenderer>("SecondGunFire", cam, false).gameObject);

        // 恐龙的攻击目标，跟着玩家走
        BoxCollider mine = Box("mine", rig.transform, Vector3.zero, new Vector3(0, 1, 0), new Vector3(2, 2, 2), "target");
        // Layer 2 is Unity's built-in Ignore Raycast layer, the same one the dinosaurs' Hitpoint
        // objects use.
        mine.gameObject.layer = 2;
        // A center at y -0.5 with height 1 puts the top face at y 0; along z the box spans -150 to
        // 250.
        Box("Ground", null, Vector3.zero, new Vector3(0, -0.5f, 50), new Vector3(400, 1, 400), "gound");

        // 油桶
        BoxCollider bucket = Box("Bucket", null, new Vector3(4, 0, 12), new Vector3(0, 0.5f, 0), Vector3.one, "Bucket");
        var bc = bucket.gameObject.AddComponent<SYLANIX_BucketCtrl>();
        Set(bc, "explodePrefab", Effect("Explode"));
        Set(bc, "radius", 6f);

        // 场景控制：三个移动点，四组出生点
        var sc = new GameObject("SceneCtrl").AddComponent<SYLANIX_SceneCtrl>();
        Set(sc, "monsterPrefList", new[] { Dino("Raptor", 80, 10, 4, 2, new Vector3(1.2f, 1.6f, 2.4f)), Dino("Rex", 160, 25, 3, 1, new Vector3(2, 3, 4)) });
        // Three move points sit at z 30, 60 and 90.
        Transform[] moves = Enumerable.Range(1, 3).Select(i => Point("MovePoint" + i, new Vector3(0, 0, 30 * i))).ToArray();
        Set(sc, "movePoints", moves);
        for (int r = 0; r < 4; r++)
        {
            // Region 1 spawns around the origin and regions 2 to 4 around move points 1 to 3. For
            // r 2 the base is z 60, so Born3_1 lands at (0, 0, 90) and Born3_0 at (-12, 0, 85).
            Vector3 at = r == 0 ? Vector3.zero : moves[r - 1].position;
            // The field name is built from the index, from region1BornPoints to region4BornPoints.
            Set(sc, "region" + (r + 1) + "BornPoints", new[] { new Vector3(-12, 0, 25), new Vector3(0, 0, 30), new Vector3(12, 0, 25) }
                .Select((p, i) => Point("Born" + (r + 1) + "_" + i, at + p)).ToArray());
        }
    }

    // 恐龙预制体：根物体身体碰撞（npc），子物体 Skin、Head（npc）、攻击区域 Hitpoint
    static GameObject Dino(string name, int hp, int demage, float speed, int hitID, Vector3 size)
    {
        var d = new GameObject(name, typeof(NavMeshAgent), typeof(Animator)) { tag = "npc" };
        d.GetComponent<NavMeshAgent>().speed = speed;
        BoxCollider body = d.AddComponent<BoxCollider>();
        // Raising the body box by half its height puts its bottom at the root's origin.
        body.center = new Vector3(0, size.y / 2, 0);
        body.size = size;
        Common.Add<SkinnedMeshRenderer>("Skin", d.transform);
        // The head sits on top at the front with half the body's size. For Rex, with size (2, 3,
        // 4), it is centered at (0, 3, 2) with size (1, 1.5, 2).
        Box("Head", d.transform, new Vector3(0, size.y, size.z / 2), Vector3.zero, size / 2, "npc");
        SYLANIX_Hitpoint hit = Common.Add<SYLANIX_Hitpoint>("Hitpoint", d.transform);
        hit.hitID = hitID;
        hit.gameObject.layer = 2;
        BoxCollider hb = hit.gameObject.AddComponent<BoxCollider>();
        // The attack trigger spans z 0 to 4 in front of the dinosaur and starts disabled.
        hb.center = new Vector3(0, 1, 2);
        hb.size = new Vector3(2, 2, 4);
        hb.isTrigger = true;
        hb.enabled = false;

        var npc = d.AddComponent<SYLANIX_NPCCtrl>();
        npc.attackDistance = 3;
        npc.audioID_attack = 20;
        npc.audioID_die = 21;
        Set(npc, "curHP", hp);
        Set(npc, "myDemage", demage);
        Set(npc, "skinTextures", Tex(name + "Skin", 3));

        Animator a = d.GetComponent<Animator>();
        a.AddClip("appear", "Appear", 1, false, "0:PlayOnLoadAudio");
        a.AddClip("isWalk", "Walk", 1, false);
        // Each event string pairs a time with a name, as with NearAttack at 0.3 and
        // NearAttack_reset at 0.6.
        a.AddClip("isAttack", "Attack", 0.8f, false, "0.3:NearAttack", "0.6:NearAttack_reset");
        a.AddClip("isDie", "Die", 2, true);
        a.SetTrigger("appear");
        return Host.Prefab(d);
    }

    static BoxCollider Box(string name, Transform parent, Vector3 pos, Vector3 center, Vector3 size, string tag)
    {
        BoxCollider b = Common.Add<BoxCollider>(name, parent);
        b.tag = tag;
        b.transform.localPosition = pos;
        b.center = center;
        b.size = size;
        return b;
    }

    static Transform Point(string name, Vector3 pos)
    {
        var t = new GameObject(name).transform;
        t.position = pos;
        return t;
    }
}
