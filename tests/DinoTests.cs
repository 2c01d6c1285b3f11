/*
 * Drives the dinosaur shooting scene frame by frame through Host and checks spawning, shooting,
 * ammo, healing, region progress and the game's end through HUD labels, bars and private fields.
 * Each test rebuilds the scene with Load, which seeds Random with 1 so that spawn points and skins
 * repeat from run to run. Begin adds the guide click and the wait before the first region. Time
 * moves only through Host.Step and Host.Run, and input comes only through Host.Click, Host.Mouse
 * and Program.Aim. Every assertion therefore reads state at an exact point in that sequence, and
 * private state is read with Get and written with Common.Set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DinoTests
{
    /// <summary>
    /// These read the game's singletons afresh on every use, so they follow each new Load.
    /// </summary>
    static UISceneCommonView Hud => UISceneCommonView.m_UISceneCommonView;
    static SYLANIX_PlayerCtrl Pc => SYLANIX_PlayerCtrl.Instance;
    static SYLANIX_SceneCtrl Sc => SYLANIX_SceneCtrl.Instance;
    /// <summary>
    /// New dinos must appear at the end of Host.Objects, because the spawn test relies on that
    /// order when it uses Skip to find the newcomers.
    /// </summary>
    static SYLANIX_NPCCtrl[] Dinos => Host.Objects.Select(g => g.GetComponent<SYLANIX_NPCCtrl>()).Where(n => n != null).ToArray();
    static AudioPlayController Audio => AudioPlayController.audioManager;
    /// <summary>
    /// Reads member f of o through Common.Get, so tests can check fields such as curHP or isDeath
    /// on the dinos.
    /// </summary>
    static T Get<T>(object o, string f) => (T)Common.Get(o, f);

    static void Load()
    {
        Random.InitState(1);
        Host.Load(DinoScene.Build);
        // One frame is stepped so the freshly built scene has run before the first assertion.
        Host.Step();
    }

    // 引导点一下，再过 3.6 秒第一关开始
    static void Begin()
    {
        Load();
        Host.Click();
        Host.Run(3.6f);
    }

    static float Dist(Component c, Vector3 p) => Vector3.Distance(c.transform.position, p);

    static void KillAll()
    {
        foreach (SYLANIX_NPCCtrl n in Dinos) n.Hitby(1000);
    }

    [Fact]
    public void StartSpawnsRegion1OneASecondUpToMax()
    {
        Load();
        Assert.True(MS_GuideCtrl.Instance.guidePanel.activeSelf);
        Host.Click();
        Host.Run(3.4f);
        Assert.False(MS_TipView.Instance.tipPanel.activeSelf);
        // 3.4 seconds plus two frames is still before the first spawn, but the wave tip text and
        // the "0/5" kill counter are already set.
        Host.Step(2);
        Assert.Empty(Dinos);
        Assert.Equal("一大波恐龙冲过来了！", MS_TipView.Instance.tipLabel.text);
        Assert.Equal("0/5", Hud.killedLabel.text);
        Vector3[] born = Enumerable.Range(0, 3).Select(i => GameObject.Find("Born1_" + i).transform.position).ToArray();
        var frames = new List<int>();
        for (int f = 0; f < 300; f++)
        {
            foreach (SYLANIX_NPCCtrl d in Dinos.Skip(frames.Count))
            {
                frames.Add(f);
                Assert.Contains(born, p => p == d.transform.position);
            }
            Assert.True(Dinos.Length <= 5);
            Host.Step();
        }
        Assert.Equal(5, frames.Count);
        // Consecutive spawn frames must lie 30 or 31 frames apart. For example, frames 0, 30, 61,
        // 91 and 121 pass, while a gap of 29 fails.
        Assert.All(frames.Skip(1).Zip(frames, (b, a) => b - a), n => Assert.InRange(n, 30, 31));
    }

    [Fact]
    public void DinosTakeASkinWalkToMineAndHurtThePlayer()
    {
        Begin();
        SYLANIX_NPCCtrl d = Dinos[0];
        // The Skin child's renderer must show one of the dino's own skinTextures.
        Texture skin = d.transform.Find("Skin").GetComponent<SkinnedMeshRenderer>().material.mainTexture;
        Assert.Contains(skin, Get<Texture[]>(d, "skinTextures"));
        Vector3 mine = GameObject.Find("mine").transform.position;
        while (Pc.curHP == 1000) Host.Step();
        Assert.Contains(Dinos, n => Dist(n, mine) < 3);
        Assert.True(Hud.hpBar.fillAmount < 1);
        Assert.Contains("shake", ReciveBluetooth.Instance.link.Received);
        Assert.True(GameObject.Find("hpDemage").GetComponent<TweenAlpha>().enabled);
        Host.Run(0.5f);
        // Half a second after the hit, the damage overlay's alpha must be partway through its
        // fade, neither fully shown nor fully gone.
        Assert.InRange(GameObject.Find("hpDemage").GetComponent<UITexture>().alpha, 0.01f, 0.99f);
    }

    static bool Big => Pc.gun_type == SYLANIX_PlayerCtrl.GUN_TYPE.biggun;
    static void Press(string method) => Program.Call("SYLANIX_PlayerCtrl." + method);
    /// <summary>
    /// A full bar counts as 20 rounds, so a fill of 0.85 reads as 17.
    /// </summary>
    static float Ammo => Hud.bulletBar.fillAmount * 20;

    static void Burst(float seconds)
    {
        Host.Mouse(0, true);
        Host.Run(seconds);
        Host.Mouse(0, false);
        // The extra frame after release lets the shooting code notice that the button is up.
        Host.Step();
    }

    [Fact]
    public void SmallGunBurstSpendsAmmoAndAKillScores()
    {
        Begin();
        Host.Run(8);
        float before = Ammo;
        Program.Aim("npc");
        Burst(1.5f);
        // A 1.5 second hold must spend exactly 3 rounds, the same fixed burst of three that the
        // release-frame test checks.
        Assert.Equal(before - 3, Ammo, 3);
        for (int i = 0; i < 3 && Hud.killedLabel.text == "0/5"; i++)
        {
            Program.Aim("npc");
            Burst(0.4f);
        }
        Assert.Equal("1/5", Hud.killedLabel.text);
        // The score must lie between 1000 minus ten per second of Sc.GameTime (less one) and 890.
        Assert.InRange(Sc.Score, 1000 - (int)(Sc.GameTime * 10) - 1, 1000 - 110);
        Assert.Equal(Sc.Score.ToString(), Hud.scoreLabel.text);
    }

    [Fact]
    public void BigGunHitsHarderFiresFreelyAndGoesBackAfter5s()
    {
        Begin();
        Common.Set(Pc, "firstAmmo_cur", 0);
        Press("ChangeGun");
        Assert.True(Big);
        Camera.main.transform.rotation = Quaternion.Euler(45, 0, 0);
        // The camera is pitched 45 degrees down, so the big gun's shots land on the ground. One
        // second of fire must leave 5 HitGround clones and a bar of 0.9, which is 18 of 20 rounds.
        Burst(1);
        Assert.Equal(5, Host.Objects.Count(g => g.name == "HitGround(Clone)"));
        Assert.Equal(0.9f, Hud.bulletBar.fillAmount, 3);
        Host.Run(2);
        Press("ChangeGun");
        Assert.True(Big);
        Host.Run(2);
        // About five seconds after switching (1 s burst, 2 s, 2 s), the gun is back to small, and
        // a switch pressed right away is refused.
        Assert.False(Big);
        Press("ChangeGun");
        Assert.False(Big);
        Host.Run(3);
        Press("ChangeGun");
        Assert.True(Big);
        Program.Aim("npc");
        int hp = Dinos.Sum(d => Get<int>(d, "curHP"));
        Host.Click();
        // One big-gun click on a dino must take exactly 50 hp off the dinos' total.
        Assert.Equal(hp - 50, Dinos.Sum(d => Get<int>(d, "curHP")));
    }

    [Fact]
    public void RecordRefillsAndCountsReHPHealsTenPercentOnceACooldown()
    {
        Begin();
        Burst(0.5f);
        Press("Record");
        Assert.Equal(1f, Hud.bulletBar.fillAmount);
        Assert.Equal(1, Sc.recordNum);
        Pc.Hitby(50, 0);
        Press("ReHP");
        // A 50 point hit from 1000 is healed back to 1000, so ten percent of 1000 is capped at
        // full hp. A second ReHP soon after must do nothing, leaving 700 and a count of 1.
        Assert.Equal(1000, Pc.curHP);
        Pc.Hitby(300, 1);
        Press("ReHP");
        Assert.Equal(700, Pc.curHP);
        Assert.Equal(1, Sc.reHPNum);
    }

    [Fact]
    public void BucketShotKillsTheDinosNearItAndGoes()
    {
        Begin();
        Vector3 at = GameObject.Find("Bucket").transform.position;
        while (!Dinos.Any(d => Dist(d, at) < 3)) Host.Step();
        var near = Dinos.Where(d => Dist(d, at) < 4).ToArray();
        // Dinos 4 to 10 units away are not checked either way.
        var far = Dinos.Where(d => Dist(d, at) > 10).ToArray();
        Program.Aim("Bucket");
        Host.Click();
        Assert.Null(GameObject.Find("Bucket"));
        Assert.NotNull(GameObject.Find("Explode(Clone)"));
        Assert.All(near, d => Assert.True(Get<bool>(d, "isDeath")));
        Assert.All(far, d => Assert.False(Get<bool>(d, "isDeath")));
        Assert.Equal(Dinos.Count(d => Get<bool>(d, "isDeath")) + "/5", Hud.killedLabel.text);
    }

    [Fact]
    public void RegionsFollowTheTableWalkOnAndEndInAWin()
    {
        Begin();
        Transform player = GameObject.Find("Player").transform;
        int[] goal = { 5, 7, 9, 11 }, max = { 5, 6, 7, 7 };
        for (int r = 0; r < 4; r++)
        {
            // Each region gets max + 3 seconds to fill up. In region 2, for example, 6 alive are
            // expected, then 1 more after the kill, making 7.
            Host.Run(max[r] + 3);
            Assert.Equal(max[r], Dinos.Length);
            Assert.Equal("0/" + goal[r], Hud.killedLabel.text);
            KillAll();
            Host.Run(goal[r] - max[r] + 3);
            Assert.Equal(goal[r] - max[r], Dinos.Count(d => !Get<bool>(d, "isDeath")));
            KillAll();
            Host.Step();
            if (r == 3) break;
            Assert.Equal("进入下一关！", MS_TipView.Instance.tipLabel.text);
            // After the "next level" tip, 3.5 seconds is enough for the player to reach the next
            // MovePoint.
            Host.Run(3.5f);
            Assert.True(Dist(player, GameObject.Find("MovePoint" + (r + 1)).transform.position) < 0.01f);
        }
        Assert.True(Hud.winTitle.activeInHierarchy);
        Assert.Equal(Sc.Score.ToString(), Hud.overScoreLabel.text);
    }

    [Fact]
    public void PlayerDeathShowsLoseAndStopsSpawning()
    {
        Begin();
        Host.Run(2);
        Pc.Hitby(1000, 0);
        Host.Step();
        Assert.True(Hud.loseTitle.activeInHierarchy);
        int n = Dinos.Length;
        Host.Run(5);
        Assert.Equal(n, Dinos.Length);
    }

    [Fact]
    public void BurstOfThreeUntilReleasedWhateverTheReleaseFrame()
    {
        // Uses Load without the guide click, so firing is checked before any region starts.
        Load();
        for (int k = 0; k < 6; k++)
        {
            Host.Mouse(0, true);
            // The hold lasts 12 to 15 frames, and each round must cost exactly 3 rounds whatever
            // the release frame: 17, 14, 11, 8, 5, 2.
            Host.Step(12 + k % 4);
            Assert.Equal(17 - 3 * k, Ammo, 3);
            Host.Mouse(0, false);
            Host.Step();
        }
        Burst(0.4f);
        Assert.Equal(0, Ammo, 3);
        // A burst that ends on the last 2 rounds empties the bar, and the last sound played must
        // be audioList[3].
        Assert.Same(Audio.audioList[3], Audio.myAudio.lastPlayed);
    }

    [Fact]
    public void DinoRunsOffAfterItsAttacksThenComesBack()
    {
        Begin();
        SYLANIX_NPCCtrl d = Dinos[0];
        Animator a = d.GetComponent<Animator>();
        Vector3 mine = GameObject.Find("mine").transform.position;
        int attacks = 0;
        string was = null;
        while (!Get<bool>(d, "isRunAway"))
        {
            Host.Step();
            // Counts entries into Attack, not frames spent in it, so the count must equal the
            // dino's attackMaxCount.
            if (a.StateName == "Attack" && was != "Attack") attacks++;
            was = a.StateName;
        }
        Assert.Equal(Get<int>(d, "attackMaxCount"), attacks);
        Assert.InRange(attacks, 1, 4);
        while (Get<bool>(d, "isRunAway")) Host.Step();
        Assert.InRange(Dist(d, mine), 11.5f, 15.5f);
        for (int f = 0; f < 300 && a.StateName != "Attack"; f++) Host.Step();
        Assert.Equal("Attack", a.StateName);
        Assert.True(Dist(d, mine) < 3);
    }

    [Fact]
    public void ADinoDiesOnceLaterHitsOnlyTurnCollidersOff()
    {
        Begin();
        SYLANIX_NPCCtrl d = Dinos[0];
        d.Hitby(1000);
        Assert.Equal("1/5", Hud.killedLabel.text);
        Assert.All(d.GetComponentsInChildren<Collider>(), c => Assert.False(c.enabled));
        d.GetComponent<BoxCollider>().enabled = true;
        // A second lethal hit on a dead dino only switches its collider off again and must not
        // count a second kill.
        d.Hitby(1000);
        Assert.False(d.GetComponent<BoxCollider>().enabled);
        Assert.Equal("1/5", Hud.killedLabel.text);
        Host.Run(3.6f);
        // Compares with == so that Unity's fake null reports the destroyed object as null.
        Assert.True(d == null);
    }
}
