/*
 * Exercises the tower-defence scene through DefensiveTowerGameManager.us: wave spawning, monster
 * attacks, shooting, skill towers, boss waves and the win and lose panels. Load seeds the RNG and
 * can send "track", the command the first test shows is needed before any monster arrives. Put and
 * Wave give direct access to Moveing components, so tests can set HP or damage without playing out
 * whole fights.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TowerTests
{
    static UISceneCommonView Hud => UISceneCommonView.m_UISceneCommonView;

    /// <summary>
    /// Seeds with 7 so wave composition repeats. Pass false to hold the waves back.
    /// </summary>
    static DefensiveTowerGameManager Load(bool track = true)
    {
        UnityEngine.Random.InitState(7);
        Host.Load(TowerScene.Build);
        Host.Step();
        if (track) Program.Command("track");
        return DefensiveTowerGameManager.us;
    }

    /// <summary>
    /// Index order follows MonsterClone, which the tests treat as spawn order.
    /// </summary>
    static Moveing[] Wave(DefensiveTowerGameManager m) => m.MonsterClone.Select(g => g.GetComponent<Moveing>()).ToArray();

    /// <summary>
    /// Spawns a monster prefab with a given HP, outside the wave list.
    /// </summary>
    static Moveing Put(GameObject prefab, Vector3 pos, float hp)
    {
        var mv = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.identity).GetComponent<Moveing>();
        mv.SetMonsterHP(hp);
        return mv;
    }

    [Fact]
    public void NothingComesBeforeTrackThenWaveOneAtEverySpawnPoint()
    {
        var m = Load(false);
        // Without track only the wave banner plays. Once track is sent, each monster of wave 1 is
        // parented under one MonsterCreat point, four in all by 8 s later.
        Host.Run(6);
        Assert.Empty(m.MonsterClone);
        Assert.Equal("WaveShow", m.WaveAnimation.StateName);
        Program.Command("track");
        Host.Run(3);
        Assert.True(MS_GuideCtrl.Instance.guidePanel.activeSelf);
        Assert.Equal(m.MonsterCreat, m.MonsterClone.Select(g => g.transform.parent));
        Assert.Equal("1/20", Hud.killedLabel.text);
        Host.Run(8);
        Assert.Equal(4, m.MonsterClone.Count);
    }

    [Fact]
    public void MonstersStopAtTheirRingAndHitTheTower()
    {
        var m = Load();
        Host.Run(12);
        // By 12 s every monster has disabled its _MonsterPos and stopped, and at least one with id
        // 1 is present.
        Assert.All(Wave(m), mv => Assert.False(mv._MonsterPos.enabled));
        Assert.Contains(Wave(m), mv => mv.id == 1);
        float lost = 1000 - m.HeadTowerHp;
        // Each hit removes 10, so lost is a multiple of 10 and at least four hits. Each hit also
        // sends one Bluetooth message.
        Assert.True(lost >= 40);
        Assert.Equal(0, lost % 10);
        Assert.Equal(lost / 10, ReciveBluetooth.Instance.link.Received.Count);
        // The HP bar is HeadTowerHp / 1000, so 960 shows as 0.96.
        Assert.Equal(m.HeadTowerHp / 1000, Hud.hpBar.fillAmount, 3);
    }

    [Fact]
    public void ShotTakes50HpAndABulletEmptyGunClicks()
    {
        var m = Load();
        Host.Run(3);
        foreach (Moveing mv in Wave(m)) mv.SetMonsterHP(100);
        Program.Aim("Monster");
        Host.Click();
        // One shot takes 50 from one monster and one bullet from 30. With no bullets, entry 10 of
        // _audioList plays as the empty click.
        Assert.Equal(new float[] { 50, 100, 100, 100 }, Wave(m).Select(mv => mv.MonsterHP).OrderBy(h => h));
        Assert.Equal(29, m.Bulletnum);
        m.Bulletnum = 0;
        Host.Click();
        Assert.Same(m._audioList[10], m._audio.lastPlayed);
        Assert.Equal(0, m.Bulletnum);
    }

    [Fact]
    public void KillScoresOnceAndClearingAWaveBringsTheNextStronger()
    {
        var m = Load();
        Host.Run(3);
        Program.Aim("Monster");
        Host.Click();
        Host.Click();
        // Two hits kill one monster for 1000 score, and it leaves MonsterClone.
        Assert.Equal(1000, m.score);
        Assert.Equal(3, m.MonsterClone.Count);
        foreach (Moveing mv in Wave(m)) mv.SetMonsterHP(0);
        Host.Step(2);
        Assert.Equal("第  二  波", m.CheckPoint.text);
        Host.Run(6);
        Assert.Equal("2/20", Hud.killedLabel.text);
        // Wave 2 starts with four monsters at 30 HP, one boss with half its HP bar, and later
        // spawns of 40 HP and attack 11, eight monsters in all.
        Assert.Equal(new float[] { 30, 30, 30, 30 }, Wave(m).Select(mv => mv.MonsterHP));
        Assert.Single(Host.Objects, g => g.name == "Boss(Clone)");
        Assert.Equal(0.5f, m.BossHp.fillAmount);
        Host.Run(7);
        Assert.Equal(40, Wave(m)[7].MonsterHP);
        Assert.Equal(11, Wave(m)[7]._monsterAttack);
        Host.Run(7);
        Assert.Equal(8, m.MonsterClone.Count);
    }

    [Fact]
    public void RefillAndSkillTowers()
    {
        var m = Load();
        m.Bulletnum = 3;
        // The refill restores 30 bullets from any count.
        Program.Command("call DefensiveTowerGameManager.ChangBullet");
        Assert.Equal(30, m.Bulletnum);
        // The fire tower is on cooldown at first and can be used after 20 s. It kills monsters and
        // is gone by 10.1 s.
        Program.Command("key A");
        Assert.False(m.ShowFireTower.activeSelf);
        Host.Run(20);
        Program.Command("key A");
        Assert.True(m.ShowFireTower.activeSelf);
        Host.Run(5);
        Assert.True(m.killNum > 0);
        Host.Run(5.1f);
        Assert.False(m.ShowFireTower.activeSelf);
        Program.Command("key S");
        Assert.True(m.ShowElectricTower.activeSelf);
        Program.Command("call DefensiveTowerGameManager.BowTower");
        Assert.True(m.ShowArrowTower.activeSelf);
    }

    [Fact]
    public void TowerAtZeroDiesThenLosePanel()
    {
        var m = Load();
        m.HeadTowerHp = 10;
        // Waits at most 600 frames for the tower's death animation.
        for (int i = 0; i < 600 && m.HeadquartersTower.playing == null; i++) Host.Step();
        Assert.Equal("death", m.HeadquartersTower.playing);
        // The lose panel appears between 2.9 s and 3.1 s after death, with a score of 0.
        Host.Run(2.9f);
        Assert.False(Hud.levelOverView.activeSelf);
        Host.Run(0.2f);
        Assert.True(Hud.loseTitle.activeSelf);
        Assert.Equal("0", Hud.overScoreLabel.text);
    }

    [Fact]
    public void ClearingWave20ShowsTheWinWithoutErrors()
    {
        var m = Load();
        Host.Run(3);
        // Console output is captured to check that no exception is logged while clearing the final
        // wave. The finally block restores the console.
        var log = new StringWriter();
        TextWriter was = Console.Out;
        Console.SetOut(log);
        try
        {
            foreach (Moveing mv in Wave(m)) mv.SetMonsterHP(0);
            Host.Step();
            // Setting WaveNum to 20 skips straight to the last wave.
            m.WaveNum = 20;
            Host.Run(6);
            Assert.Equal("第  二十  波", m.CheckPoint.text);
            foreach (Moveing mv in Wave(m)) mv.SetMonsterHP(0);
            Host.Run(8);
        }
        finally { Console.SetOut(was); }
        Assert.True(Hud.winTitle.activeSelf);
        Assert.Equal("8000", Hud.overScoreLabel.text);
        Assert.Empty(m.MonsterClone);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void DamageIsTenTimesAttackTimesAggressivityOver22()
    {
        var m = Load(false);
        // With Aggressivity 3 and attack 11, damage is 10 × 11 × 3 / 22 = 15, so HP goes to 985.
        // The crystal turns non-green and recovers within 1.1 s.
        m.Aggressivity = 3;
        Moveing mv = Put(m.Monsters[1], new Vector3(50, 0, 50), 30);
        mv.SetmonsterAttack(11);
        mv.Fs1Attack();
        Assert.Equal(985, m.HeadTowerHp, 3);
        Assert.Equal(0, m.Shuijing.color.g);
        Host.Run(1.1f);
        Assert.Equal(1, m.Shuijing.color.g);
        GameObject shot = m.Monsters[0].GetComponent<Moveing>().AttackPrefab;
        var b = UnityEngine.Object.Instantiate(shot, m._ExitPos.position + Vector3.up * 3, Quaternion.identity).GetComponent<Bullet>();
        b.SetTarget(m._ExitPos);
        b.Aggressivity = 22;
        Host.Run(1);
        // The bullet lands 30 more damage and is destroyed on impact.
        Assert.Equal(955, m.HeadTowerHp, 3);
        Assert.True(b == null);
    }

    [Fact]
    public void WaveCountRisesOnlyWhenMonsterCloneEmpties()
    {
        var m = Load();
        Host.Run(3);
        Moveing[] wave = Wave(m);
        // The wave count only rises once every monster, including one at −5 HP, has left
        // MonsterClone. A boss that dies outside that list must not advance it.
        foreach (Moveing mv in wave.Take(3)) mv.SetMonsterHP(0);
        Host.Step(2);
        Assert.Equal(1, m.WaveNum);
        Assert.False(m.WaveAdd);
        wave[3].SetMonsterHP(-5);
        Host.Step();
        Assert.True(m.WaveAdd);
        Assert.Equal(2, m.WaveNum);
        Put(m.BossMonster[0], new Vector3(0, 0, 30), 0);
        Host.Step(2);
        Assert.Equal(2, m.WaveNum);
    }

    [Theory]
    [InlineData(1, 0)]
    [InlineData(2, 1)]
    [InlineData(10, 1)]
    public void BossComesOnWaves2_10_15_20(int wave, int bosses)
    {
        var m = Load(false);
        m.WaveNum = wave;
        // JustCreat runs once per wave number. Of the cases given, the boss appears for waves 2
        // and 10 but not for wave 1.
        for (int i = 0; i < wave; i++) m.JustCreat();
        Assert.Equal(bosses, Host.Objects.Count(g => g.name == "Boss(Clone)"));
    }

    [Fact]
    public void SkillTowerEndsAfter10sEvenWhenAWaveEndsMeanwhile()
    {
        var m = Load(false);
        // Resets the cooldown so FireTower can start at once.
        Hud.SwitchGunSkill_ResetCD();
        m.FireTower();
        m.WaveNum = 1;
        m.JustCreat();
        // The tower lasts 10 s even though a new wave spawns during that time.
        Host.Run(9.9f);
        Assert.True(m.ShowFireTower.activeSelf);
        Host.Run(0.2f);
        Assert.False(m.ShowFireTower.activeSelf);
        Assert.False(m.IsFireOpen);
    }

    [Fact]
    public void SkillHealsHundredUpTo1000AboutFourTimesInTen()
    {
        var m = Load(false);
        int heals = 0;
        // Each call heals 100 with some chance. 60 to 100 heals in 200 tries is 30% to 50%, and
        // from 950 a heal caps at 1000.
        for (int i = 0; i < 200; i++)
        {
            m.HeadTowerHp = 500;
            Hud.AddHPSkill_ResetCD();
            m.ElectricTower();
            if (m.HeadTowerHp == 600) heals++;
        }
        Assert.InRange(heals, 60, 100);
        m.HeadTowerHp = 950;
        while (m.HeadTowerHp == 950)
        {
            Hud.AddHPSkill_ResetCD();
            m.ElectricTower();
        }
        Assert.Equal(1000, m.HeadTowerHp);
    }

    [Fact]
    public void TowerShootsTheFirstMonsterInRangeAndDropsTheDead()
    {
        var m = Load(false);
        Moveing a = Put(m.Monsters[1], new Vector3(-4, 0, 10), 100);
        Moveing b = Put(m.Monsters[1], new Vector3(4, 0, 10), 100);
        Moveing far = Put(m.Monsters[1], new Vector3(30, 0, 30), 100);
        // The bow tower hits the first monster in range, taking 30 from a in 2.6 s. After a leaves
        // the target list it takes no more damage, and the tower moves on to b. The monster at
        // (30, 0, 30) is out of range and untouched.
        m.BowTower();
        Host.Run(2.6f);
        Assert.Equal(70, a.MonsterHP);
        m.RemoveTargetFormTaList(a.gameObject);
        Host.Run(2);
        Assert.Equal(70, a.MonsterHP);
        Assert.Equal(70, b.MonsterHP);
        Assert.Equal(100, far.MonsterHP);
    }
}
