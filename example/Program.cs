// The engine's part: builds a scene in code, runs it at 30 frames a second and takes the player's input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>Set by a scene that aims by the gyro (Common.Build clears it): `aim` turns the gyro instead of the main camera.</summary>
    public static bool AimByGyro;

    /// <summary>What `hud` prints; the game scenes point it at the HUD.</summary>
    public static Action Hud = PrintAnimators;

    /// <summary>
    /// Maps the command-line scene name to its builder. Main checks args[0] against these keys and
    /// lists them in the usage line.
    /// </summary>
    public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>
    {
        ["loader"] = LoaderScenes.Loader,
        ["preview"] = LoaderScenes.Preview,
        ["dino"] = DinoScene.Build,
        ["menu"] = MenuScene.Menu,
        ["upgrade"] = MenuScene.Upgrade,
        ["space"] = SpaceScene.Space,
        ["fish"] = SpaceScene.Fish,
        ["ms"] = MsScene.Ms,
        ["ss"] = MsScene.Ss,
        ["sniper"] = SniperScene.Sniper,
        ["wow"] = SniperScene.Wow,
        ["tower"] = TowerScene.Build,
    };

    static int Main(string[] args)
    {
        if (args.Length == 0 || !Scenes.ContainsKey(args[0]))
        {
            Console.WriteLine("usage: dotnet run --project example -- SCENE   (" + string.Join(", ", Scenes.Keys) + ")");
            return 1;
        }
        Load(args[0]);
        string line;
        // Each input line is one command, trimmed, and blank lines are skipped. End of input ends
        // the run with code 0.
        while ((line = Console.ReadLine()) != null)
            if (line.Trim().Length > 0) Command(line.Trim());
        return 0;
    }

    public static void Load(string scene)
    {
        // Resetting Hud first means scenes that never set it, loader and preview, fall back to
        // listing animators.
        Hud = PrintAnimators;
        Host.Load(Scenes[scene]);
    }

    public static void Command(string line)
    {
        // Splits into at most two parts, the command word and the rest: "wait 1.5" gives "wait"
        // and "1.5". The rest is trimmed again below.
        string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = w.Length > 1 ? w[1].Trim() : null;
        switch (w[0])
        {
            // Parsing uses the invariant culture, so "0.5" parses the same on any locale.
            case "wait": Host.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "aim": Aim(arg); break;
            // The down and up commands change button 0 and then advance one step; click and rclick
            // add no Step here.
            case "down": Host.Mouse(0, true); Host.Step(); break;
            case "up": Host.Mouse(0, false); Host.Step(); break;
            case "click": Host.Click(0); break;
            case "rclick": Host.Click(1); break;
            // Parsing is case-insensitive, so "space" and "Space" both give KeyCode.Space.
            case "key": Host.Key(Enum.Parse<KeyCode>(arg, true)); Host.Step(); break;
            case "call": Call(arg); break;
            case "hud": Hud(); break;
            // Reports every TrackableBehaviour as TRACKED, then steps once.
            case "track": foreach (var t in Host.Objects.SelectMany(g => g.GetComponents<Vuforia.TrackableBehaviour>())) t.OnTrackerUpdate(Vuforia.TrackableBehaviour.Status.TRACKED); Host.Step(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    /// <summary>Turns the view to the nearest live object whose tag or name is `what`.</summary>
    public static void Aim(string what)
    {
        Camera cam = Camera.main;
        // Picks the object nearest to the camera among active objects whose tag or name matches.
        GameObject target = Host.Objects.Where(g => g.activeInHierarchy && (g.tag == what || g.name == what))
            .OrderBy(g => Vector3.Distance(g.transform.position, cam.transform.position)).FirstOrDefault();
        if (target == null) { Console.WriteLine("nothing to aim at: " + what); return; }
        BoxCollider box = target.GetComponent<BoxCollider>();
        // A box collider's bounds center is preferred over the pivot, so a monster whose box is
        // raised by 1 is aimed at its middle, not its feet.
        Vector3 point = box != null ? box.bounds.center : target.transform.position;
        Quaternion look = Quaternion.LookRotation(point - cam.transform.position);
        if (AimByGyro) Host.Gyro = look;
        else cam.transform.rotation = look;
        Host.Step();
        Console.WriteLine("aimed at " + target.name);
    }

    /// <summary>Presses the on-screen button wired to Type.Method.</summary>
    public static void Call(string arg)
    {
        // Takes the form "Type.Method value" and finds the first active MonoBehaviour whose type
        // name matches, then its public method by name.
        string[] w = arg.Split(' ', 2);
        string[] tm = w[0].Split('.');
        MonoBehaviour target = Host.Objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == tm[0]);
        var method = target?.GetType().GetMethod(tm[1]);
        if (method == null) { Console.WriteLine("no button for " + w[0]); return; }
        var ps = method.GetParameters();
        // Only the first parameter is filled. With no value given and a default present, the
        // default is used; otherwise the text is converted, e.g. "3" becomes int 3.
        object[] values = ps.Length == 0 ? null : new[] { w.Length == 1 && ps[0].HasDefaultValue ? ps[0].DefaultValue : Convert.ChangeType(w.Length > 1 ? w[1] : null, ps[0].ParameterType, CultureInfo.InvariantCulture) };
        // An exception thrown by the method is logged through Debug.Log, and the step after it
        // still runs.
        try { method.Invoke(target, values); }
        catch (System.Reflection.TargetInvocationException e) { Debug.Log(e.InnerException); }
        Host.Step();
    }

    static void PrintAnimators()
    {
        foreach (Animator a in Host.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Animator>()))
            Console.WriteLine(a.name + ": " + (a.StateName ?? "no clip"));
    }
}
