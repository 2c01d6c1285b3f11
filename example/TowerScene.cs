/*
 * Builds the tower defense scene from code: a headquarters tower at the origin with a crystal on
 * top, two trigger rings around it, spawn and boss points, prefabs for monsters, bullets and three
 * skill towers, the wave banner and HP UI, the gun fire animation and an image target. Everything
 * is wired into one DefensiveTowerGameManager, and the game starts once TowerTrackableEventHandler
 * sees the target tracked and sets IsCatch. The helpers build on one another: Empty places a
 * transform, Box adds a collider standing on that spot, and Shot, Tower and Monster build on Box.
 * Print then reports the manager's state and each active monster every time the HUD is printed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Common;

/// <summary>Tower defense: the tower at the origin, four spawn points, two boss points, three skill towers, the image target.</summary>
public static class TowerScene
{
    /// <summary>
    /// Monsters are put on this layer, and NPCMask is 1 &lt;&lt; 9 = 512, a mask that selects only
    /// this layer.
    /// </summary>
    public const int NPCLayer = 9;

    public static void Build()
    {
        Common c = Common.Build();
        c.main.transform.parent.position = new Vector3(0, 5, -12);
        // The rig sits at (0,5,-12); (0,-5,12) is the vector from there to the origin, so the
        // camera looks straight at the tower.
        c.main.transform.parent.rotation = Quaternion.LookRotation(new Vector3(0, -5, 12));
        // One material is shared by the crystal renderer, the manager and every monster's Moveing;
        // Print reports it as red once its green channel drops below 1.
        Material crystal = new Material((Shader)null) { name = "Shuijing" };

        // Solid 2x4x2 collider tagged Player; its Animation is handed to the manager as
        // HeadquartersTower.
        GameObject tower = Box("Tower", null, Vector3.zero, new Vector3(2, 4, 2), false);
        tower.tag = "Player";
        Animation death = tower.AddComponent<Animation>();
        Transform shuijing = Empty("Crystal", tower.transform, new Vector3(0, 4, 0));
        shuijing.gameObject.AddComponent<MeshRenderer>().sharedMaterial = crystal;
        Transform exit = Empty("ExitPos", tower.transform, new Vector3(0, 1, 0));
        // Trigger rings 16 and 6 units wide around the tower, told apart by their tags.
        Box("HeadRing", null, Vector3.zero, new Vector3(16, 2, 16), true).tag = "HeadquartersTower";
        Box("InRing", null, Vector3.zero, new Vector3(6, 2, 6), true).tag = "InHeadTower";

        var m = Common.Add<DefensiveTowerGameManager>("GameManager", null);
        m.gameObject.AddComponent<AudioSource>();
        m.gameObject.AddComponent<TowerTry>();
        // 17 clips named tower0 to tower16; Print shows the name of the last one played.
        m._audioList = Enumerable.Range(0, 17).Select(i => new AudioClip { name = "tower" + i }).ToArray();
        m.Aggressivity = 2.2f;
        m.HeadquartersTower = death;
        m.TowerShuijin = shuijing;
        m.Shuijing = crystal;
        m._ExitPos = exit;
        m.Chuizi = Empty("Chuizi", tower.transform, new Vector3(0, 5, 0)).gameObject;
        m.Chuizi.SetActive(false);
        // The effects are indexed 0 to 3 in this order: spawn, boss, electric, fire.
        m.MonsterEff = new[] { "SpawnEff", "BossEff", "ElectricEff", "FireEff" }.Select(Effect).ToArray();
        m.Attacked_Eff = Effect("HitEff");

        Vector3[] spawns = { new Vector3(-10, 0, 10), new Vector3(10, 0, 10), new Vector3(-14, 0, 0), new Vector3(14, 0, 0) };
        // With a null parent the local position is the world position, so these four points sit on
        // the ground left and right of the tower.
        m.MonsterCreat = spawns.Select((p, i) => Empty("MonsterCreat" + i, null, p)).ToArray();
        m.BossPostion = new[] { Empty("BossPos0", null, new Vector3(-6, 0, 14)), Empty("BossPos1", null, new Vector3(6, 0, 14)) };
        // Only Monster1 (the ranged id 1) gets this bullet; ids 2 and 3 are melee and get none.
        GameObject shot = Shot("MonsterBullet", 2, 8, 10);
        m.Monsters = new[] { Monster("Monster1", 1, crystal, shot), Monster("Monster2", 2, crystal, null), Monster("Monster3", 3, crystal, null) };
        m.BossMonster = new[] { Monster("Boss", 4, crystal, null) };

        m.ShowFireTower = Tower("FireTower", new Vector3(-3, 0, -3), Shot("FireBullet", 3, 12, 30));
        m.ShowElectricTower = Tower("ElectricTower", new Vector3(3, 0, -3), Shot("ElectricBullet", 1, 15, 20));
        m.ShowArrowTower = Tower("ArrowTower", new Vector3(0, 0, 3), Shot("Arrow", 1, 20, 15));
        // taList holds the TowerAttack of each skill tower in fire, electric, arrow order.
        m.taList = new[] { m.ShowFireTower, m.ShowElectricTower, m.ShowArrowTower }.Select(t => t.GetComponent<TowerAttack>()).ToArray();

        Transform ui = new GameObject("TowerUI").transform;
        var banner = Common.Add<Animator>("WaveBanner", ui);
        banner.gameObject.AddComponent<ListenerAnimator>();
        banner.AddClip("Delay", "WaveShow", 3, false, "2.5:JustCreatMonster");
        m.WaveAnimation = banner;
        m.CheckPoint = Common.Add<Text>("CheckPoint", banner.transform);
        // The banner starts on the first-wave text.
        m.CheckPoint.text = "第  一  波";
        m.CurWave = Common.Add<Text>("CurWave", ui);
        m.BossHp = Common.Add<Image>("BossHp", ui);
        m.TowerHp = Common.Add<Image>("TowerHp", ui);

        m._cam = c.main;
        m.uCamera = c.ui;
        m.Aimpos = Common.Add<UISprite>("Aimpos", c.uiRoot).transform;
        m.NPCMask = 1 << NPCLayer;
        m._lineShoot = Common.Add<LineRenderer>("ShootLine", null);
        // The shoot line stays hidden until used, and it starts from the gun fire transform set
        // below.
        m._lineShoot.enabled = false;
        var fire = Common.Add<SYLANIX_GunFireFrameAnimation>("GunFire", c.main.transform);
        // Gun fire sits 0.3 right, 0.3 down and 1 ahead of the camera; both of its renderers start
        // disabled.
        fire.transform.localPosition = new Vector3(0.3f, -0.3f, 1);
        fire.gameObject.AddComponent<MeshRenderer>().enabled = false;
        Common.Add<MeshRenderer>("GunFire2", fire.transform).enabled = false;
        Set(fire, "m_Textures", Tex("fire", 3));
        Set(m, "m_GunFireFrameAnimation", fire);
        m._lineStarttran = fire.transform;

        GameObject target = new GameObject("ImageTarget");
        // TowerTrackableEventHandler registers itself with the ImageTargetBehaviour added here in
        // its Awake, so this order matters.
        target.AddComponent<Vuforia.ImageTargetBehaviour>();
        target.AddComponent<TowerTrackableEventHandler>();
        Program.Hud = Print;
    }

    /// <summary>
    /// SetParent with false keeps pos as a local offset; with a null parent it is the world
    /// position.
    /// </summary>
    static Transform Empty(string name, Transform parent, Vector3 pos)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = pos;
        return g.transform;
    }

    static GameObject Box(string name, Transform parent, Vector3 pos, Vector3 size, bool trigger)
    {
        GameObject g = Empty(name, parent, pos).gameObject;
        BoxCollider b = g.AddComponent<BoxCollider>();
        // The centre is lifted by half the height so the box stands on pos: a height of 4 gives
        // centre y 2 and spans y 0 to 4.
        b.center = new Vector3(0, size.y / 2, 0);
        b.size = size;
        b.isTrigger = trigger;
        return g;
    }

    static GameObject Shot(string name, int id, float speed, float power)
    {
        GameObject g = Box(name, null, Vector3.zero, Vector3.one * 0.4f, true);
        Bullet b = g.AddComponent<Bullet>();
        b.id = id; b.speed = speed; b.Aggressivity = power;
        // Only the bullet with id 3, FireBullet, gets a splash effect.
        if (id == 3) b.FireSputtering = Effect("FireSputtering");
        return Host.Prefab(g);
    }

    static GameObject Tower(string name, Vector3 pos, GameObject bullet)
    {
        // The 24x4x24 trigger is the tower's range, since TowerAttack picks up monsters in
        // OnTriggerEnter; the tower stays inactive until the manager shows it.
        GameObject g = Box(name, null, pos, new Vector3(24, 4, 24), true);
        TowerAttack t = g.AddComponent<TowerAttack>();
        t.BulletPrefab = bullet;
        t.FirePos = Empty("Muzzle", g.transform, new Vector3(0, 3, 0));
        g.SetActive(false);
        return g;
    }

    // 怪物: 1 远程, 2/3 近战, 4 Boss
    static GameObject Monster(string name, int id, Material crystal, GameObject shot)
    {
        bool boss = id == 4;
        // A boss is 2x4x2, while other monsters are 1x2x1; bosses also move slower (1.5 against
        // 2).
        GameObject g = Box(name, null, Vector3.zero, boss ? new Vector3(2, 4, 2) : new Vector3(1, 2, 1), false);
        g.tag = "Monster";
        g.layer = NPCLayer;
        // Freezing Y and all rotation keeps physics pushes from lifting or tipping the monster
        // while the NavMeshAgent moves it.
        g.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        g.AddComponent<NavMeshAgent>().speed = boss ? 1.5f : 2;
        Animator a = g.AddComponent<Animator>();
        a.AddClip("Idle", "Idle", 1, false);
        // The attack clip's event name is LongAttack for the ranged id 1 and Fs1Attack for all
        // others.
        a.AddClip("Attack", "Attack", 1, false, "0.5:" + (id == 1 ? "LongAttack" : "Fs1Attack"));
        a.AddClip("Die", "Die", 1.5f, true, "1:DieDown");
        Moveing mv = g.AddComponent<Moveing>();
        mv.id = id;
        mv.Shuijing = crystal;
        // Only a monster given a shot prefab gets an attack point and aim effect.
        if (shot != null)
        {
            mv.AttackPrefab = shot;
            mv.AttakPos = Empty("AttakPos", g.transform, new Vector3(0, 1.5f, 0.6f));
            mv.effAim = Effect("AimEff");
        }
        return Host.Prefab(g);
    }

    /// <summary>
    /// Reads the object's own active flag, not whether its parents are active.
    /// </summary>
    static string On(GameObject g) => g.activeSelf ? "on" : "off";

    static void Print()
    {
        Common.PrintHud();
        var m = DefensiveTowerGameManager.us;
        // Before the manager exists only the common HUD is printed.
        if (m == null) return;
        AudioSource a = m.GetComponent<AudioSource>();
        Console.WriteLine("tower HP " + m.HeadTowerHp.ToString("0.#") + " | wave " + m.WaveNum + " | banner " + m.CheckPoint.text
            + " (" + (m.WaveAnimation.StateName ?? "hidden") + ") | bullets " + m.Bulletnum + " | fire " + On(m.ShowFireTower)
            + " electric " + On(m.ShowElectricTower) + " arrow " + On(m.ShowArrowTower) + " | crystal " + (m.Shuijing.color.g < 1 ? "red" : "white")
            + " | tower anim " + (m.HeadquartersTower.playing ?? "-") + " | gun hits " + ReciveBluetooth.Instance.link.Received.Count
            + " | boss bar " + m.BossHp.fillAmount.ToString("0.##") + " | guide " + On(MS_GuideCtrl.Instance.guidePanel) + " | sound " + (a.lastPlayed != null ? a.lastPlayed.name : "-"));
        foreach (Moveing mv in Host.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Moveing>()).Where(x => x != null))
            Console.WriteLine("  " + mv.name + " hp " + mv.MonsterHP + " " + (mv.ShortMonster != null ? mv.ShortMonster.StateName ?? "walk" : "-")
                + " at " + Vector3.Distance(mv.transform.position, m._ExitPos.position).ToString("0.0") + " m");
    }
}

/// <summary>Try aid for the example: `call TowerTry.SetWave 20` raises the wave count.</summary>
public class TowerTry : MonoBehaviour
{
    /// <summary>
    /// Writes straight to the manager's wave count, so the manager must already be set.
    /// </summary>
    public void SetWave(int n) => DefensiveTowerGameManager.us.WaveNum = n;
}
