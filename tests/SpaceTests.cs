/*
 * Drives the space and fish scenes through the test Host and checks spawning, weapons, shield,
 * healing, level changes and the end panels against the HUD, the tip panel and scene singletons.
 * Each test calls Host.Load, usually through Start, which seeds Random so spawn order repeats from
 * run to run. Game time moves only when Host.Step or Host.Run is called, so every assertion
 * follows a fixed number of frames or seconds. The static properties read the live singletons
 * again on each access, so they always see the current scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpaceTests
{
    /// <summary>
    /// Seeds the RNG, loads the chosen scene, taps away the guide and waits 3.6 s. The first test
    /// shows the wave tip is still hidden 3.4 s after the tap and visible by 3.6 s, so Start
    /// returns just as the first wave begins.
    /// </summary>
    static PlayerCtrl Start(bool fish)
    {
        Random.InitState(3);
        Host.Load(fish ? SpaceScene.Fish : SpaceScene.Space);
        Host.Step();
        Host.Click();
        Host.Run(3.6f);
        return PlayerCtrl.Instance;
    }

    /// <summary>
    /// Rebuilt from Host.Objects on every read, so it only holds NPCs alive at that moment.
    /// </summary>
    static NpcCtrl[] Npcs => Host.Objects.Select(g => g.GetComponent<NpcCtrl>()).Where(n => n != null).ToArray();
    static UISceneCommonView Hud => UISceneCommonView.m_UISceneCommonView;
    static TkswzSceneCtrl Sc => TkswzSceneCtrl.Instance;
    /// <summary>
    /// Null whenever the tip panel is hidden, so tests can poll for a tip to appear.
    /// </summary>
    static string Tip => MS_TipView.Instance.tipPanel.activeSelf ? MS_TipView.Instance.tipLabel.text : null;
    static GameObject[] Zx => MsZXController.zxController.zxList;

    /// <summary>
    /// Kills n NPCs, stepping frames until enough have spawned. Each pass hurts at most the
    /// remaining count by full MaxHP, so Kill(3) with one NPC alive kills it and then waits for two
    /// more.
    /// </summary>
    static void Kill(int n)
    {
        while (n > 0)
        {
            Host.Step();
            foreach (NpcCtrl c in Npcs.Take(n)) { c.Hurt(c.MaxHP); n--; }
        }
    }

    [Fact]
    public void SpaceWaveAfterGuideTapSpawnsAtBornPointsUpToMax()
    {
        Random.InitState(3);
        Host.Load(SpaceScene.Space);
        Host.Run(3);
        Assert.True(MS_GuideCtrl.Instance.guidePanel.activeSelf);
        Assert.Empty(Npcs);
        Host.Click();
        Host.Run(3.4f);
        Assert.Null(Tip);
        Host.Run(0.2f);
        Assert.Equal("一大波敌机来袭！", Tip);
        // The four Born0 to Born3 markers are the only positions a new fighter may appear at.
        var born = Enumerable.Range(0, 4).Select(i => GameObject.Find("Born" + i).transform.position);
        var seen = new HashSet<NpcCtrl>(Npcs);
        for (int f = 0; f < 900; f++)
        {
            Host.Step();
            // HashSet.Add returns true only the first time, so each fighter's position is checked
            // once, on the first frame it is seen.
            foreach (NpcCtrl n in Npcs.Where(seen.Add)) Assert.Contains(n.transform.position, born);
            // At most 10 fighters alive at once, yet at least 10 must appear over the 900 frames,
            // so the wave keeps refilling up to that cap.
            Assert.True(Npcs.Length <= 10);
        }
        Assert.True(seen.Count >= 10);
    }

    [Fact]
    public void SpaceHeldFireKillsFightersForMaxHP()
    {
        Start(false);
        Host.Run(3);
        Program.Aim("npc");
        var before = Npcs;
        Host.Mouse(0, true);
        Host.Run(1);
        // Unity's overloaded == reports destroyed components as null, which picks out the fighters
        // killed during the second of fire.
        var killed = before.Where(n => n == null).ToArray();
        Assert.NotEmpty(killed);
        // Score is the sum of the killed fighters' MaxHP, and the kill counter is measured against
        // a goal of 10.
        Assert.Equal(killed.Sum(n => n.MaxHP).ToString(), Hud.scoreLabel.text);
        Assert.Equal(killed.Length + "/10", Hud.killedLabel.text);
    }

    [Fact]
    public void SpaceFightersHurtPlayerUntilLose()
    {
        Start(false);
        Host.Run(10);
        Assert.True(Hud.hpBar.fillAmount < 1);
        // Being hit sends a "shake" message over the Bluetooth link.
        Assert.Contains("shake", ReciveBluetooth.Instance.link.Received);
        Assert.True(GameObject.Find("hpDemage").GetComponent<UITexture>().alpha < 1);
        Host.Run(60);
        Assert.Equal(0, Hud.hpBar.fillAmount);
        Assert.True(Hud.loseTitle.activeSelf);
    }

    [Fact]
    public void SpaceHomingGunNeedsFighterInViewLasts5sWaitsCooldown()
    {
        var p = Start(false);
        while (Sc.GetNpcInCamera() == null) Host.Step();
        p.SwitchGun();
        Host.Mouse(0, true);
        Host.Run(1);
        float ammo = Hud.bulletBar.fillAmount;
        Assert.True(ammo < 1);
        // Turning the view 180° puts the fighter out of sight, and the ammo bar must then stop
        // draining.
        Host.Gyro = Quaternion.Euler(0, 180, 0);
        Host.Run(1);
        Assert.Equal(ammo, Hud.bulletBar.fillAmount);
        // About 5 s after the switch the first Zx indicator is shown. Switching again during the
        // cooldown leaves it in place, and only after another 4.9 s does a switch show the second
        // indicator.
        Host.Run(3.2f);
        Assert.True(Zx[0].activeSelf);
        p.SwitchGun();
        Assert.True(Zx[0].activeSelf);
        Host.Run(4.9f);
        p.SwitchGun();
        Assert.True(Zx[1].activeSelf);
    }

    [Fact]
    public void SpaceShieldAbsorbsHitsFor10sThenCoolsDown()
    {
        var p = Start(false);
        p.OpenShield();
        Host.Step();
        var shield = GameObject.Find("Shield").GetComponent<UnityEngine.UI.RawImage>();
        Assert.True(shield.enabled);
        Host.Run(9);
        // Nine seconds under the shield leave HP full while the Waves effect is animated. By 10.5
        // s the shield is off, and reopening it at once stays off (cooldown), so hits land.
        Assert.Equal(1, Hud.hpBar.fillAmount);
        Assert.NotEqual(Vector3.one, GameObject.Find("Waves").transform.localScale);
        Host.Run(1.5f);
        Assert.False(shield.enabled);
        p.OpenShield();
        Host.Run(10);
        Assert.False(shield.enabled);
        Assert.True(Hud.hpBar.fillAmount < 1);
    }

    [Fact]
    public void WeaponRateAmmoEmptyClickAndCock()
    {
        var p = Start(true);
        Host.Mouse(0, true);
        Host.Run(1);
        // Holding fire for 1 s must leave 44 to 46 of 50 units, which is 4 to 6 rounds spent.
        Assert.InRange(Hud.bulletBar.fillAmount, 44 / 50f, 46 / 50f);
        Host.Run(9.5f);
        Assert.Equal(0, Hud.bulletBar.fillAmount);
        // When the magazine is empty, the trigger plays audio3. Cocking refills it at once.
        Assert.Equal("audio3", AudioPlayController.audioManager.myAudio.lastPlayed.name);
        p.Cock();
        Assert.Equal(1, Hud.bulletBar.fillAmount);
    }

    [Fact]
    public void SpaceLevelGoalBlackHoleNewSkyFreshNextLevel()
    {
        var p = Start(false);
        // Damage and an open shield are set up first so the next-level checks can show they reset.
        p.Hurt(300);
        p.OpenShield();
        Kill(9);
        while (Npcs.Length < 3) Host.Step();
        Kill(1);
        Assert.Equal("进入下一关！", Tip);
        Host.Step();
        var left = Npcs;
        Assert.NotEmpty(left);
        Host.Run(1.2f);
        // During the black-hole transition the sphere "c" shows space0 and gyro control is paused.
        // Leftover fighters are destroyed and motion blur is on. After 10.2 s in total the sky is
        // sky0, the camera is recentred and the gyro works again.
        Assert.Equal("space0", GameObject.Find("c").GetComponent<MeshRenderer>().material.mainTexture.name);
        GyroController gyro = GameObject.Find("ARCamera").GetComponent<GyroController>();
        Assert.False(gyro.enabled);
        Host.Run(4);
        Assert.All(left, n => Assert.True(n == null));
        Assert.True(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur>().enabled);
        Host.Run(5);
        Assert.Equal("sky0", Camera.main.GetComponent<Skybox>().material.name);
        Assert.Equal(Vector3.zero, Camera.main.transform.localPosition);
        Assert.True(gyro.enabled);
        // Waits at most 300 frames for the next wave tip.
        for (int i = 0; i < 300 && Tip == null; i++) Host.Step();
        Assert.Equal("一大波敌机来袭！", Tip);
        // Level two has a goal of 20, full HP and an empty addHP mask.
        Assert.Equal("0/20", Hud.killedLabel.text);
        Assert.Equal(1, Hud.hpBar.fillAmount);
        Assert.Equal(0, Hud.addHPMask.fillAmount);
    }

    [Fact]
    public void SpaceThirdLevelGoalWins()
    {
        Start(false);
        // Goals rise by 10 per level, and 16 s covers each level transition.
        foreach (int goal in new[] { 10, 20, 30 })
        {
            Assert.Equal("0/" + goal, Hud.killedLabel.text);
            Kill(goal);
            Host.Run(16);
        }
        Assert.True(Hud.winTitle.activeSelf);
        Assert.Equal(Sc.Score.ToString(), Hud.overScoreLabel.text);
    }

    [Fact]
    public void FishShotHurtsFishDeadFishGivesGoldThenScore()
    {
        Start(true);
        Host.Run(2);
        // Picks the fish nearest the origin as the easiest target.
        NpcCtrl f = Npcs.OrderBy(n => n.transform.position.magnitude).First();
        int shots = 0;
        while (f != null)
        {
            // Points the gyro straight at the fish before each tap.
            Host.Gyro = Quaternion.LookRotation(f.transform.position - Camera.main.transform.position);
            Host.Click();
            Host.Run(0.2f);
            shots++;
        }
        // Each shot deals 30, so shots are MaxHP rounded up to a multiple of 30: for MaxHP 70, (70
        // + 29) / 30 = 3.
        Assert.Equal((f.MaxHP + 29) / 30, shots);
        Assert.Equal("+" + f.MaxHP, GameObject.Find("GoldTip(Clone)").GetComponent<UILabel>().text);
        // Gold appears first as a "+MaxHP" tip. The score label stays empty until about a second
        // later, when it shows the gold.
        Assert.Equal("", Hud.scoreLabel.text);
        Host.Run(1);
        Assert.Equal(f.MaxHP.ToString(), Hud.scoreLabel.text);
    }

    [Fact]
    public void FishBigShotHitsFishInViewSixfold()
    {
        var p = Start(true);
        Host.Run(8);
        var inView = Sc.GetNpcsInCamera();
        p.SwitchGun();
        Host.Step();
        // Six times a 30 shot is 180. Fish above 180 HP must be left with MaxHP − 180, and all
        // others must be destroyed.
        Assert.All(inView.Select(t => t.GetComponent<NpcCtrl>()), n => Assert.True(n.MaxHP > 180 ? (int)Common.Get(n, "currHP") == n.MaxHP - 180 : n == null));
        Assert.True(Camera.main.transform.Find("effect_bigmove").GetComponent<ParticleSystem>().isPlaying);
        var all = Npcs;
        // A second big shot right away is on cooldown, so every fish must survive.
        p.SwitchGun();
        Host.Step();
        Assert.All(all, n => Assert.True(n != null));
    }

    [Fact]
    public void FishAddHPHealsTenthOnceAndBuysTime()
    {
        var p = Start(true);
        Host.Run(40);
        float hp = Hud.hpBar.fillAmount;
        p.AddHP();
        p.AddHP();
        // The second AddHP call must do nothing. The first raises the bar by 0.1, checked to 3
        // decimals.
        Assert.Equal(hp + 0.1f, Hud.hpBar.fillAmount, 3);
        // The healing also extends the time, so the end panel, not yet shown at 190 s, appears by
        // 200 s.
        Host.Run(150);
        Assert.False(Hud.levelOverView.activeSelf);
        Host.Run(10);
        Assert.True(Hud.levelOverView.activeSelf);
    }

    [Fact]
    public void FishLevelGoalSwimsFishOffNextLevel()
    {
        Start(true);
        Kill(9);
        Host.Run(5);
        var inView = Sc.GetNpcsInCamera();
        // Fish outside the camera when the goal is reached are removed in the next frame. Fish in
        // view swim off, moving more than 10 units within a second, and are gone within two.
        var outView = Npcs.Where(n => !inView.Contains(n.transform)).ToArray();
        Kill(1);
        Assert.Equal("进入下一关！", Tip);
        Host.Step();
        Assert.All(outView, n => Assert.True(n == null));
        var f = inView.First(t => t != null);
        Vector3 at = f.position;
        Host.Run(1);
        Assert.True(Vector3.Distance(at, f.position) > 10);
        Host.Run(1);
        Assert.All(inView, t => Assert.True(t == null));
        Host.Run(7);
        // After the transition, the level goal is 30 kills.
        Assert.Equal("0/30", Hud.killedLabel.text);
    }

    [Fact]
    public void FishTimeDrainsHPToEndPanel()
    {
        Start(true);
        Host.Run(60);
        // Common.Get reads the field named m_PrevTimeRemain. The HP bar tracks remaining time out
        // of 180, checked to 2 decimals.
        float remain = (float)Common.Get(PlayerCtrl.Instance, "m_PrevTimeRemain");
        Assert.Equal(remain / 180, Hud.hpBar.fillAmount, 2);
        Host.Run(120);
        Assert.Equal(0, Hud.hpBar.fillAmount);
        Assert.True(Hud.levelOverView.activeSelf);
        // Running out of time with no kills shows the end panel with a score of 0.
        Assert.Equal("0", Hud.overScoreLabel.text);
    }

    [Fact]
    public void FishDeathByDamageStaysALoss()
    {
        var p = Start(true);
        // With 1000 damage, the fish level must show the lose title, never the win title.
        p.Hurt(1000);
        Host.Run(2);
        Assert.True(Hud.loseTitle.activeSelf);
        Assert.False(Hud.winTitle.activeSelf);
        Assert.Equal(0, Hud.hpBar.fillAmount);
    }
}
