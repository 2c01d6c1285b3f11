/*
 * Builds the menu and upgrade screens from one setup that differs only in ARManager.typeID (0 or
 * 1). Each gets scene 1 registered, the camera pair from Common.UI, and an ARManager wired to a
 * hidden loading panel with its slider and two hidden upgrade panels. Print reports these panels,
 * the slider value, the last sound and the stored gunID.
 */
using System;
using UnityEngine;

/// <summary>The menu (loads scene 1 with a progress bar) and the gun upgrade.</summary>
public static class MenuScene
{
    public static void Menu() => Build(0);
    public static void Upgrade() => Build(1);

    static void Build(int typeID)
    {
        Host.Register(1, MsScene.Ms);
        Transform root = Common.UI(out _, out _);
        ARManager m = Common.Add<ARManager>("ARManager", null);
        m.gameObject.AddComponent<AudioSource>();
        m.typeID = typeID;
        m.allAudio = new[] { new AudioClip { name = "uplevel" } };
        m.loadUI = Common.Add<UISprite>("LoadUI", root, false).gameObject;
        m.us = Common.Add<UISlider>("Slider", m.loadUI.transform);
        m.uplevel_ui = Common.Add<UISprite>("UpLevelUI", root, false).gameObject;
        m.uplevel_ui1 = Common.Add<UISprite>("UpLevelUI1", root, false).gameObject;
        Program.Hud = Print;
    }

    static void Print()
    {
        ARManager m = UnityEngine.Object.FindObjectOfType<ARManager>();
        if (m == null) { Console.WriteLine("no menu"); return; }
        AudioSource a = m.GetComponent<AudioSource>();
        Console.WriteLine("loading UI " + On(m.loadUI) + " | slider " + m.us.value.ToString("0.00") + " | upgrade panel " + On(m.uplevel_ui)
            + " | panel 2 " + On(m.uplevel_ui1) + " | sound " + (a.lastPlayed != null ? a.lastPlayed.name : "-") + " | gunID " + PlayerPrefs.GetInt("gunID"));
    }

    static string On(GameObject g) => g.activeSelf ? "on" : "off";
}
