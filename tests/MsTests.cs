/*
 * Play-throughs of the monster mode check spawning, enemy attacks, held fire, zone progress,
 * losing, the heal and gun buttons, the bucket blast and the hit overlays. They read the
 * MsManager, MsCreatMonster and HUD singletons. Play seeds UnityEngine.Random with 1 so spawn
 * choices repeat between runs, loads the scene, and unless tap is false dismisses the guide with a
 * click and waits 3.6 s. The static helpers query again on every access: All scans Host.Objects
 * for MsMonster components, and Alive keeps those with positive curHP.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MsTests
{
    static MsManager M => MsManager.msManager;
    static MsCreatMonster C => MsCreatMonster.msCreatMonster;
    static UISceneCommonView Hud => UISceneCommonView.m_UISceneCommonView;
    static string Kills => Hud.killedLabel.text;
    /// <summary>
    /// Returns null while the tip panel is hidden, so comparing Tip with a string fails unless the
    /// tip is actually on screen.
    /// </summary>
    static string Tip => MS_TipView.Instance.tipPanel.activeSelf ? MS_TipView.Instance.tipLabel.text : null;
    static MsMonster[] All() => Host.Objects.SelectMany(g => g.GetComponents<MsMonster>()).ToArray();
    static MsMonster[] Alive() => All().Where(x => x.curHP > 0).ToArray();
    static int Hits => ReciveBluetooth.Instance.link.Received.Count;
    /// <summary>
    /// The player's travel between zones is read from the z position of MsManager's parent
    /// transform.
    /// </summary>
    static float Z => M.transform.parent.position.z;
    static MS_RegionEntity[] Zones() => (MS_RegionEntity[])Common.Get(C, "allRegion");
    /// <summary>
    /// Passes when C.score is within 1 of s - gameTime*10. For example, s=1000 and gameTime=3
    /// accept scores 969 to 971.
    /// </summary>
    static void Score(int s) => Assert.InRange(s - C.gameTime * 10 - C.score, -1, 1);

    static void Play(Action scene, bool tap = true)
    {
        UnityEngine.Random.InitState(1);
        Host.Load(scene);
        if (!tap) return;
        Host.Step();
        Host.Click();
        Host.Run(3.6f);
    }

    // 每帧打死已开始行动的怪物
    static void KillUntil(Func<bool> done, int max = 99)
    {
        // The 9000-frame cap ends a run that never reaches done, and the assert after the loop
        // then fails the test.
        for (int f = 0; f < 9000 && !done(); f++)
        {
            // The list is taken before the step and curHP is checked again after it. Only monsters
            // already alive before this frame are hit, at most max of them, each for 1000.
            var ready = Alive();
            Host.Step();
            foreach (var x in ready.Where(x => x.curHP > 0).Take(max)) x.Hitby(1000);
        }
        Assert.True(done());
    }

    static void Aim(Component t)
    {
        Transform cam = Camera.main.transform;
        // Points the main camera at the centre of the target's BoxCollider bounds, then steps one
        // frame so shooting code sees the new aim.
        cam.rotation = Quaternion.LookRotation(t.GetComponent<BoxCollider>().bounds.center - cam.position);
        Host.Step();
    }

    [Fact]
    public void GuideTapTipThenSpawns()
    {
        // Play runs without the tap here, so the guide must be up three seconds in. After the
        // click, 700 frames are watched for new monsters.
        Play(MsScene.Ms, false);
        Host.Run(3);
        Assert.True(MS_GuideCtrl.Instance.guidePanel.activeSelf);
        Host.Click();
        Assert.False(MS_GuideCtrl.Instance.guidePanel.activeSelf);
        float last = Time.time;
        Vector3[] born = Zones()[0].NPCBornPoints.Select(t => t.position).ToArray();
        var seen = All().ToList();
        for (int f = 0; f < 700; f++)
        {
            Host.Step();
            // Each newcomer must stand within 0.2 of a born point of the first zone. The first
            // appears 3.45 to 3.6 s after the tap and brings the tip. Later ones arrive 0.99 to
            // 1.1 s apart.
            foreach (var x in All().Except(seen))
            {
                Assert.Contains(born, p => Vector3.Distance(p, x.transform.position) < 0.2f);
                bool first = seen.Count == 0;
                Assert.InRange(Time.time - last, first ? 3.45f : 0.99f, first ? 3.6f : 1.1f);
                if (first) Assert.Equal("一大波魔兽来袭！", Tip);
                last = Time.time;
                seen.Add(x);
            }
        }
        Assert.Equal(6, seen.Count);
    }

    [Fact]
    public void MonstersStopNearMineAndAttack()
    {
        Play(MsScene.Ms);
        bool bullet = false, hitbox = false, flash = false;
        for (int f = 0; f < 450; f++)
        {
            Host.Step();
            bullet |= GameObject.Find("MonsterBullet(Clone)") != null;
            hitbox |= All().Any(x => x.GetComponentInChildren<MsMonsterHitpoint>().GetComponent<BoxCollider>().enabled);
            flash |= GameObject.Find("hpDemage").GetComponent<TweenAlpha>().enabled;
        }
        // Monsters whose NavMeshAgent is disabled are treated as stopped. Each must be closer to
        // the origin than its attackDistance.
        var stopped = Alive().Where(x => !x.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled);
        Assert.NotEmpty(stopped);
        Assert.All(stopped, x => Assert.True(x.transform.position.magnitude < x.attackDistance));
        Assert.True(bullet && hitbox && flash && Hits > 0);
        // The HUD bar shows curHP out of 1000, compared to three decimal places.
        Assert.Equal(M.curHP / 1000f, Hud.hpBar.fillAmount, 3);
    }

    [Fact]
    public void HeldFireShootsEachSecondKillCountsOnce()
    {
        Play(MsScene.Ms);
        MsMonster x = Alive()[0];
        int ammo = M.firstAmmo_cur, hp = x.curHP;
        // Fire is held and the camera is re-aimed every frame. No round is spent in the first 27
        // frames, one is spent by frame 33, and that shot takes 20 HP.
        Host.Mouse(0, true);
        for (int f = 0; f < 27; f++) Aim(x);
        Assert.Equal(ammo, M.firstAmmo_cur);
        for (int f = 0; f < 6; f++) Aim(x);
        Assert.Equal(ammo - 1, M.firstAmmo_cur);
        Assert.Equal(hp - 20, x.curHP);
        while (x.curHP > 0) Aim(x);
        // A further Hitby on a dead monster must not count a second kill, so the counter stays at
        // 1/10.
        x.Hitby(20);
        Assert.Equal("1/10", Kills);
        Score(1000);
        Host.Mouse(0, false);
        Host.Step(2);
        // Rounds spent are hp/20 plus one more. For example, hp 100 and ammo 50 leave 44.
        Assert.Equal(ammo - hp / 20 - 1, M.firstAmmo_cur);
        M.firstAmmo_cur = 0;
        // With the magazine at 0, Shoot only plays audio3 and ammo stays at 0.
        M.Shoot();
        Assert.Equal("audio3", AudioPlayController.audioManager.myAudio.lastPlayed.name);
        Assert.Equal(0, M.firstAmmo_cur);
    }

    [Fact]
    public void ZoneGoalsWalkOnThenWin()
    {
        Play(MsScene.Ms);
        // Kills one monster per frame until 9/10, then waits for the zone's last monster to exist.
        KillUntil(() => Kills == "9/10", 1);
        while (Alive().Length == 0) Host.Step();
        // 震屏未结束时进入下一关：iTween 被移除，MsManager 回到原位
        while (M.GetComponent<iTween>() == null) M.Hitby(1, 0);
        Host.Step(2);
        // The tenth kill lands while the shake iTween is still attached.
        Alive()[0].Hitby(1000);
        Host.Step();
        Assert.Equal("进入下一关！", Tip);
        Assert.Null(M.GetComponent<iTween>());
        Assert.Equal(Vector3.zero, M.transform.localPosition);
        // After 2.5 s the rig is between z 1 and 59 with no monsters. After 5 more seconds it sits
        // at 60, the counter reads 0/20, and every monster is beyond z 60.
        Host.Run(2.5f);
        Assert.InRange(Z, 1, 59);
        Assert.Empty(All());
        Host.Run(5);
        Assert.Equal(60, Z, 3);
        Assert.Equal("0/20", Kills);
        Assert.NotEmpty(All());
        Assert.All(All(), x => Assert.True(x.transform.position.z > 60));
        // Clearing the rest ends on the win view at z 120, with the final score shown and 50/50
        // kills.
        KillUntil(() => Hud.levelOverView.activeSelf);
        Assert.True(Hud.winTitle.activeSelf);
        Assert.Equal(120, Z, 3);
        Assert.Equal(C.score.ToString(), Hud.overScoreLabel.text);
        Assert.Equal("50/50", Kills);
    }

    [Fact]
    public void DeathLosesAndStops()
    {
        Play(MsScene.Ss);
        // In Ss nothing is shot, so monsters wear HP down; the 9000-frame cap bounds the wait.
        for (int f = 0; f < 9000 && M.curHP > 0; f++) Host.Step();
        Assert.True(Hud.levelOverView.activeSelf && Hud.loseTitle.activeSelf);
        // Monster count, Hits and HP must be unchanged ten seconds after the loss, which shows
        // play has stopped.
        var before = (All().Length, Hits, M.curHP);
        Host.Run(10);
        Assert.Equal(before, (All().Length, Hits, M.curHP));
    }

    [Fact]
    public void ButtonsRecordReHPAndFlameGun()
    {
        Play(MsScene.Ms);
        M.Shoot();
        // Record refills the magazine to 100 after a shot.
        M.Record();
        Assert.Equal(100, M.firstAmmo_cur);
        KillUntil(() => C.score != 0, 1);
        Score(500);
        M.Hitby(50, 1);
        // ReHP first heals 950 back to 1000. A second use inside its cooldown does nothing, so 700
        // stays 700. After 30.1 s it adds 100.
        M.ReHP();
        Assert.Equal(1000, M.curHP);
        M.Hitby(300, 1);
        M.ReHP();
        Assert.Equal(700, M.curHP);
        Host.Run(30.1f);
        int hp = M.curHP;
        M.ReHP();
        Assert.Equal(hp + 100, M.curHP);
        M.firstAmmo_cur = 0;
        // After the switch to the other gun with an empty magazine, Record still refills to 100.
        M.ChangeGun();
        M.Record();
        Assert.Equal(100, M.firstAmmo_cur);
        Host.Run(3);
        MsMonster x = Alive().OrderBy(a => a.transform.position.magnitude).First();
        Aim(x);
        Host.Mouse(0, true);
        // The nearest monster survives 4.9 s of held fire and is dead by 5.1 s. Four seconds after
        // release the gun is smallgun again.
        Host.Run(4.9f);
        Assert.True(x.curHP > 0);
        Host.Run(0.2f);
        Assert.True(x.curHP <= 0);
        Host.Mouse(0, false);
        Host.Run(4);
        Assert.Equal(MsManager.GUN_TYPE.smallgun, M.gun_type);
    }

    [Fact]
    public void BigGunWaitsCooldownThenTwoShots()
    {
        Play(MsScene.Ss);
        // Right after Play the switch is refused. After 5 s it goes through, and 5.1 s of fire
        // with the camera pitched straight down leaves two HitGround effects.
        M.ChangeGun();
        Assert.Equal(MsManager.GUN_TYPE.smallgun, M.gun_type);
        Host.Run(5);
        M.ChangeGun();
        Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
        Host.Mouse(0, true);
        Host.Run(5.1f);
        Assert.Equal(2, Host.Objects.Count(g => g.name == "HitGround(Clone)"));
    }

    [Fact]
    public void BigGunTimeStartsAnewOnEachSwitch()
    {
        Play(MsScene.Ss);
        // The big-gun period is timed from each switch. 8.8 s after the second switch it is still
        // active, and by 9.1 s it has ended.
        Host.Run(8);
        M.ChangeGun();
        Host.Run(8.5f);
        M.ChangeGun();
        Assert.Equal(MsManager.GUN_TYPE.smallgun, M.gun_type);
        Host.Run(8.1f);
        M.ChangeGun();
        Host.Run(8.8f);
        Assert.Equal(MsManager.GUN_TYPE.biggun, M.gun_type);
        Assert.False(M.isSecondGun);
        Host.Run(0.3f);
        Assert.Equal(MsManager.GUN_TYPE.smallgun, M.gun_type);
    }

    [Fact]
    public void BucketKillsInRadius()
    {
        Play(MsScene.Ms);
        GameObject b = GameObject.Find("Bucket");
        Vector3 p = b.transform.position;
        // A monster counts as inside when the closest point of its BoxCollider bounds is within 6
        // units of the bucket. The loop waits up to 900 frames for one to come inside.
        Func<MsMonster, bool> near = x => Vector3.Distance(x.GetComponent<BoxCollider>().bounds.ClosestPoint(p), p) <= 6;
        for (int f = 0; f < 900 && !Alive().Any(near); f++) Host.Step();
        Aim(b.transform);
        var inside = Alive().Where(near).ToArray();
        var outside = Alive().Except(inside).ToArray();
        M.Shoot();
        Host.Step();
        // Shooting the bucket destroys it and kills exactly the inside monsters, and each one adds
        // to the kill counter.
        Assert.True(b == null);
        Assert.All(inside, x => Assert.True(x.curHP <= 0));
        Assert.All(outside, x => Assert.True(x.curHP > 0));
        Assert.Equal(inside.Length + "/10", Kills);
    }

    [Fact]
    public void SpawnLimits()
    {
        Play(MsScene.Ss);
        Host.Run(10);
        // After 10 s exactly five monsters exist. Once nine are killed, only one is alive even 10
        // s later.
        Assert.Equal(5, All().Length);
        KillUntil(() => Kills == "9/10", 1);
        Host.Run(10);
        Assert.Single(Alive());
    }

    [Fact]
    public void HitIdsChooseTheOverlay()
    {
        Play(MsScene.Ms);
        TweenAlpha[] tw = Host.Objects.SelectMany(g => g.GetComponents<TweenAlpha>()).ToArray();
        UITexture crack = GameObject.Find("hpDemage1").GetComponent<UITexture>();
        for (int id = 0; id < 4; id++)
        {
            foreach (var t in tw) t.enabled = false;
            crack.mainTexture = null;
            M.Hitby(1, id);
            // Each id enables hpDemage plus the overlay named by that index's character in "1213",
            // so ids 0 and 2 both use hpDemage1. Sorting by length puts hpDemage first. Even ids
            // also put a texture from breakTexList on hpDemage1.
            Assert.Equal(new[] { "hpDemage", "hpDemage" + "1213"[id] }, tw.Where(t => t.enabled).Select(t => t.name).OrderBy(n => n.Length));
            Assert.Equal(id % 2 == 0, M.breakTexList.Contains(crack.mainTexture));
        }
    }
}
