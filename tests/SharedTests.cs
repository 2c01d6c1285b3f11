/*
 * Tests of the shared menu, HUD cooldowns, guide and radar. The menu tests find ARManager in the
 * loaded scene and follow its loading UI until the scene holding "mine" replaces it. The other
 * tests build the shared pieces with Common.Build inside a Host.Load lambda and call them
 * directly.
 */
using System;
using UnityEngine;
using Xunit;

public class SharedTests
{
    [Fact]
    public void MenuShowsLoadingSliderFollowsAndScene1Loads()
    {
        Host.Load(MenuScene.Menu);
        ARManager m = UnityEngine.Object.FindObjectOfType<ARManager>();
        Host.Step(3);
        Assert.True(m.loadUI.activeSelf);
        // 进度条显示加载进度的整百分数
        float p = ((AsyncOperation)Common.Get(m, "async")).progress;
        Host.Step();
        Assert.True(m.us.value > 0);
        // The cast truncates, so progress 0.456 must show as 0.45.
        Assert.Equal((int)(p * 100) / 100f, m.us.value);
        Host.Run(1);
        Assert.NotNull(GameObject.Find("mine"));
        // m == null uses Unity's equality, which is true once ARManager's object has gone with the
        // menu scene.
        Assert.True(m == null);
    }

    [Fact]
    public void UpgradeSwapsPanelStoresGunAndLoads()
    {
        // gunID starts at 0. UpLevelGun(1) changes nothing within 4 s. UpLevelGun(0) swaps
        // uplevel_ui for uplevel_ui1 within 0.6 s, plays allAudio[0] and stores gunID 1.
        PlayerPrefs.SetInt("gunID", 0);
        Host.Load(MenuScene.Upgrade);
        ARManager m = UnityEngine.Object.FindObjectOfType<ARManager>();
        Host.Step();
        Assert.True(m.uplevel_ui.activeSelf);
        m.UpLevelGun(1);
        Host.Run(4);
        Assert.True(m.uplevel_ui.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("gunID"));
        m.UpLevelGun(0);
        Host.Run(0.6f);
        Assert.False(m.uplevel_ui.activeSelf);
        Assert.True(m.uplevel_ui1.activeSelf);
        Assert.Same(m.allAudio[0], m.GetComponent<AudioSource>().lastPlayed);
        Assert.Equal(1, PlayerPrefs.GetInt("gunID"));
        // Once the second panel hides, the loading slider has moved and the next scene arrives
        // within a second.
        Host.Run(3.1f);
        Assert.False(m.uplevel_ui1.activeSelf);
        Assert.True(m.us.value > 0);
        Host.Run(1);
        Assert.NotNull(GameObject.Find("mine"));
    }

    [Fact]
    public void CooldownsBlockUntilTimePassedAndResetMakesReady()
    {
        Common c = null;
        Host.Load(() => c = Common.Build());
        UISceneCommonView hud = c.hud;
        hud.AddHPSkill_Init(2);
        hud.SwitchGunSkill_Init(5);
        // With a 2 s cooldown, a start succeeds and a repeat fails. At 1 s the mask is about half
        // full and a start still fails; at 2.1 s it is empty and starting works again.
        Assert.True(hud.AddHPSkill_BeginCD());
        Assert.False(hud.AddHPSkill_BeginCD());
        Host.Run(1);
        Assert.False(hud.AddHPSkill_BeginCD());
        Assert.Equal(0.5f, hud.addHPMask.fillAmount, 1);
        Host.Run(1.1f);
        Assert.Equal(0f, hud.addHPMask.fillAmount);
        Assert.True(hud.AddHPSkill_BeginCD());
        Assert.True(hud.SwitchGunSkill_BeginCD());
        // ResetCD makes the 5 s switch skill ready at once, but only for one start.
        hud.SwitchGunSkill_ResetCD();
        Assert.True(hud.SwitchGunSkill_BeginCD());
        Assert.False(hud.SwitchGunSkill_BeginCD());
    }

    [Fact]
    public void GuideHidesOnTapAndCallsBackOnce()
    {
        Common c = null;
        Host.Load(() => c = Common.Build());
        int calls = 0;
        // Two clicks after the guide shows hide it and run the callback exactly once.
        c.guide.StartGuide(() => calls++);
        Host.Step(5);
        Assert.True(c.guide.guidePanel.activeSelf);
        Assert.Equal(0, calls);
        Host.Click();
        Host.Click();
        Assert.False(c.guide.guidePanel.activeSelf);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void RadarDotsFollowAddedAndRemovedEnemies()
    {
        Common c = null;
        Transform front = null, right = null;
        Host.Load(() =>
        {
            c = Common.Build();
            // Targets 15 units ahead and to the right give dots at (0,50) and (50,0).
            front = new GameObject("front").transform;
            front.position = new Vector3(0, 0, 15);
            right = new GameObject("right").transform;
            right.position = new Vector3(15, 0, 0);
        });
        RadarView radar = c.hud.radarView;
        c.hud.Radar_AddEnemy(front);
        c.hud.Radar_AddEnemy(right);
        Host.Step();
        Assert.Equal(2, radar.dots.Count);
        Assert.Equal(new Vector3(0, 50, 0), radar.dots[0].localPosition);
        Assert.Equal(new Vector3(50, 0, 0), radar.dots[1].localPosition);
        // Turning c.main 90 degrees about y moves the front target's dot to (-50,0).
        c.main.transform.rotation = Quaternion.Euler(0, 90, 0);
        Host.Step();
        Assert.Equal(new Vector3(-50, 0, 0), radar.dots[0].localPosition);
        // Removing front leaves one dot. The right target is now straight ahead, so its dot is at
        // (0,50).
        c.hud.Radar_RemoveEnemy(front);
        Host.Step();
        Assert.Single(radar.dots);
        Assert.Equal(new Vector3(0, 50, 0), radar.dots[0].localPosition);
        // Destroying right's GameObject without Radar_RemoveEnemy still clears dots and the dot
        // children within two steps.
        UnityEngine.Object.Destroy(right.gameObject);
        Host.Step(2);
        Assert.Empty(radar.dots);
        Assert.Equal(0, radar.transform.childCount);
    }
}
