// Common.Build(): cameras ("ARCamera"/"Camera" tagged MainCamera, "UI Root"/"uCamera"), HUD, audio (32 clips), guide, tip, crosshairs, Bluetooth, hpDemage..hpDemage3; sets `hud`.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds the objects a game scene shares. DinoScene, MsScene and SniperScene start from Build and
/// wire their own components to these fields, while MenuScene uses only UI and Add.
/// </summary>
public class Common
{
    public Camera main, ui;
    public Transform uiRoot;
    public UISceneCommonView hud;
    public AudioPlayController audio;
    public MS_GuideCtrl guide;
    public MS_TipView tip;
    public MsZXController zx;
    public ReciveBluetooth bluetooth;

    public static Common Build()
    {
        var c = new Common();
        // Build clears the gyro flag, so a scene that aims by the gyro has to set it after calling
        // Build.
        Program.AimByGyro = false;
        c.uiRoot = UI(out c.main, out c.ui);
        Transform r = c.uiRoot;
        c.hud = Add<UISceneCommonView>("HUD", r);
        Transform h = c.hud.transform;
        c.hud.hpBar = Add<UISprite>("HPBar", h);
        c.hud.bulletBar = Add<UISprite>("BulletBar", h);
        c.hud.scoreLabel = Add<UILabel>("Score", h);
        c.hud.killedLabel = Add<UILabel>("KilledCount", h);
        c.hud.addHPMask = Add<UISprite>("AddHPCD", h);
        c.hud.switchGunMask = Add<UISprite>("SwitchGunCD", h);
        // LevelOver is created inactive and holds Win, Lose and OverScore, so PrintHud tells a
        // finished level by its activeSelf and picks WIN or LOSE from winTitle.
        c.hud.levelOverView = Add<UISprite>("LevelOver", h, false).gameObject;
        c.hud.winTitle = Add<UILabel>("Win", c.hud.levelOverView.transform).gameObject;
        c.hud.loseTitle = Add<UILabel>("Lose", c.hud.levelOverView.transform).gameObject;
        c.hud.overScoreLabel = Add<UILabel>("OverScore", c.hud.levelOverView.transform);
        c.hud.radarView = Add<RadarView>("Radar", h);
        c.hud.radarView.dotPrefab = Host.Prefab(new GameObject("dot", typeof(UISprite)));
        // Four flashes are named hpDemage, hpDemage1, hpDemage2 and hpDemage3, with index 0
        // getting no suffix. Each texture starts at alpha 0, and each disabled tween runs from 1
        // to 0 once it is enabled.
        for (int i = 0; i < 4; i++)
        {
            TweenAlpha tw = Add<TweenAlpha>(i == 0 ? "hpDemage" : "hpDemage" + i, r);
            tw.gameObject.AddComponent<UITexture>().alpha = 0;
            tw.from = 1; tw.to = 0; tw.enabled = false;
        }
        c.audio = Add<AudioPlayController>("Audio", r);
        c.audio.myAudio = c.audio.gameObject.AddComponent<AudioSource>();
        c.audio.audioList = Enumerable.Range(0, 32).Select(i => new AudioClip { name = "audio" + i }).ToArray();
        c.guide = Add<MS_GuideCtrl>("Guide", r);
        c.guide.guidePanel = Add<UISprite>("GuidePanel", c.guide.transform, false).gameObject;
        c.tip = Add<MS_TipView>("Tip", r);
        c.tip.tipLabel = Add<UILabel>("TipPanel", c.tip.transform, false);
        c.tip.tipPanel = c.tip.tipLabel.gameObject;
        c.zx = Add<MsZXController>("ZX", r);
        c.zx.zxList = new GameObject[2];
        // There are two children: zx0 is created active and zx1 inactive. Each has a disabled
        // TweenScale that starts at 1.3 times size and lasts 0.15 s.
        for (int i = 0; i < 2; i++)
        {
            TweenScale ts = Add<TweenScale>("zx" + i, c.zx.transform, i == 0);
            ts.gameObject.AddComponent<UISprite>();
            ts.from = Vector3.one * 1.3f; ts.duration = 0.15f; ts.enabled = false;
            c.zx.zxList[i] = ts.gameObject;
        }
        c.bluetooth = Add<ReciveBluetooth>("Bluetooth", null);
        // This is the default hud printer. MsScene and SniperScene replace it after Build and call
        // PrintHud first in their own printers.
        Program.Hud = PrintHud;
        return c;
    }

    // The two cameras: main under "ARCamera", the NGUI one (orthographic) under "UI Root", which it returns.
    public static Transform UI(out Camera main, out Camera ui)
    {
        main = Add<Camera>("Camera", new GameObject("ARCamera").transform);
        main.tag = "MainCamera";
        Transform root = new GameObject("UI Root", typeof(UIRoot)).transform;
        // With orthographicSize 1 the UI camera sees 2 world units of height, so this scale makes
        // one UI unit one pixel. On a 720-pixel screen the scale is 2/720, and a 720-unit widget
        // fills the view.
        root.localScale = Vector3.one * (2f / Screen.height);
        ui = Add<Camera>("uCamera", root);
        ui.orthographic = true;
        ui.orthographicSize = 1;
        return root;
    }

    /// <summary>
    /// Creates a named object under parent without moving it (worldPositionStays false) and sets
    /// its active state before adding the component, which it returns. A null parent puts the
    /// object at the scene root.
    /// </summary>
    public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g.AddComponent<T>();
    }

    // A private serialized field, filled as the engine fills it from the scene file.
    public static void Set(object o, string field, object v) => Field(o, field).SetValue(o, v);
    public static object Get(object o, string field) => Field(o, field).GetValue(o);
    /// <summary>
    /// Finds a public or non-public instance field on the runtime type. No match gives null, and
    /// Set or Get then throw NullReferenceException.
    /// </summary>
    static FieldInfo Field(object o, string field) => o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

    /// <summary>
    /// Creates n textures of 64×64 named with an index suffix: Tex("fire", 3) gives fire0, fire1
    /// and fire2.
    /// </summary>
    public static Texture2D[] Tex(string name, int n) => Enumerable.Range(0, n).Select(i => new Texture2D(64, 64) { name = name + i }).ToArray();

    // A hit or explosion effect prefab; it removes itself 2 s after it appears.
    public static GameObject Effect(string name) => Host.Prefab(new GameObject(name, typeof(ParticleSystem), typeof(MsDestoryObject)));

    static string Pct(UISprite s) => Mathf.RoundToInt(s.fillAmount * 100) + "%";
    /// <summary>
    /// A cooldown mask that is still filled shows its percentage, e.g. fillAmount 0.25 gives "25%
    /// left"; zero shows "ready".
    /// </summary>
    static string CD(UISprite s) => s.fillAmount > 0 ? Pct(s) + " left" : "ready";

    public static void PrintHud()
    {
        UISceneCommonView h = UISceneCommonView.m_UISceneCommonView;
        if (h == null) { Console.WriteLine("no HUD"); return; }
        MS_TipView t = MS_TipView.Instance;
        string[] tags = { "npc", "Monster", "NPC" };
        // Counts active enemies by tag but skips an object whose parent also has one of those
        // tags. This way a dinosaur's Head, tagged npc under an npc root, is not counted twice.
        int enemies = Host.Objects.Count(g => g.activeInHierarchy && tags.Contains(g.tag)
            && (g.transform.parent == null || !tags.Contains(g.transform.parent.tag)));
        Console.WriteLine("HP " + Pct(h.hpBar) + " | ammo " + Pct(h.bulletBar) + " | score " + h.scoreLabel.text
            + " | kills " + h.killedLabel.text + " | addHP " + CD(h.addHPMask) + " | switchGun " + CD(h.switchGunMask));
        // The tip shows "-" when there is no tip view or its panel is hidden. The end column shows
        // "-" until LevelOver is active.
        Console.WriteLine("tip: " + (t != null && t.tipPanel.activeSelf ? t.tipLabel.text : "-")
            + " | end: " + (h.levelOverView.activeSelf ? (h.winTitle.activeSelf ? "WIN" : "LOSE") + " score " + h.overScoreLabel.text : "-")
            + " | enemies " + enemies);
    }
}
