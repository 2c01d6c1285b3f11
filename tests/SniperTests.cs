/*
 * Play-throughs of the sniper mode and its Wow variant, driven by clicks, key presses and the
 * Program.Aim and Program.Call helpers. Start seeds UnityEngine.Random with 8, loads the scene and
 * waits 5.1 s so the first enemies are on their stands. Stands are objects tagged POS whose name
 * ends in an asterisk while taken, and enemies carry the NPC tag. Kill repeats one aim-and-shoot
 * cycle until killNum rises, scoping or reloading as each gun needs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SniperTests
{
    static PlayerController Start(bool wow)
    {
        Random.InitState(8);
        Host.Load(wow ? SniperScene.Wow : SniperScene.Sniper);
        Host.Run(5.1f);
        return PlayerController.m_PlayerController;
    }

    static int Npcs => GameObject.FindGameObjectsWithTag("NPC").Length;
    static UISceneCommonView Hud => UISceneCommonView.m_UISceneCommonView;
    static string Jump => GameObject.Find("jump").GetComponent<UILabel>().text;

    // 开镜（狙击）或连点（机枪）直到击杀一个敌人
    static void Kill(PlayerController pc)
    {
        float k = pc.killNum;
        // Allows at most 60 attempts; the assert after the loop fails the test if no kill
        // happened.
        for (int i = 0; i < 60 && pc.killNum == k; i++)
        {
            while (Camera.main.GetComponent<iTween>() != null) Host.Step();
            // Sniper mode and the big gun need the scope, so the cycle right-clicks and allows 0.6
            // s for it to open.
            if (!pc.isWOW || pc.gun_type == PlayerController.GUN_TYPE.biggun) { Host.Click(1); Host.Run(0.6f); }
            Program.Aim("NPC");
            Host.Click(0);
            Host.Run(0.4f);
            // In Wow a right click reloads once fewer than 5 rounds remain. In sniper mode an
            // empty magazine is refilled through Record.
            if (pc.isWOW && pc.firstAmmo_cur < 5) Host.Click(1);
            if (!pc.isWOW && pc.firstAmmo_cur == 0) Program.Call("PlayerController.Record");
        }
        Assert.Equal(k + 1, pc.killNum);
    }

    [Fact]
    public void SniperAnnouncesThenFillsStandsUpToTheCap()
    {
        Random.InitState(8);
        Host.Load(SniperScene.Sniper);
        // At 3.1 s the announcement is shown and no enemy exists. Two seconds later the count
        // equals targetCreatMonsterNum_max, and each enemy has marked one stand.
        Host.Run(3.1f);
        Assert.Equal("敌方士兵已进入战场", Jump);
        Assert.Equal(0, Npcs);
        Host.Run(2);
        GameObject[] pos = GameObject.FindGameObjectsWithTag("POS");
        Assert.Equal(PlayerController.m_PlayerController.targetCreatMonsterNum_max, Npcs);
        Assert.Equal(Npcs, pos.Count(p => p.name.EndsWith("*")));
    }

    [Fact]
    public void StandIsFreedOnAKillAndRefilledTwoSecondsLater()
    {
        PlayerController pc = Start(false);
        GameObject[] pos = GameObject.FindGameObjectsWithTag("POS");
        Kill(pc);
        Assert.Equal(2, Npcs);
        // One kill frees a stand, leaving three free. 1.7 s later, added to the time Kill already
        // ran, the newest enemy stands on the first free one.
        GameObject[] free = pos.Where(p => !p.name.EndsWith("*")).ToArray();
        Assert.Equal(3, free.Length);
        Host.Run(1.7f);
        Assert.Equal(3, Npcs);
        Assert.EndsWith("*", free[0].name);
        Assert.Equal(free[0].transform.position, pc.currentMonsterList.Last().transform.position);
    }

    [Fact]
    public void SniperFiresOnlyScopedAndTheScopeToggles()
    {
        PlayerController pc = Start(false);
        Program.Aim("NPC");
        // A shot without the scope kills nothing. The scope then opens to FOV 10 with the sight
        // fully shown, and a second right click closes it to 60.
        Host.Click(0);
        Host.Step();
        Assert.Equal(0, pc.killNum);
        Host.Click(1);
        Host.Run(0.6f);
        Assert.Equal(10f, pc.mainCamera.fieldOfView, 1);
        Assert.Equal(1f, pc.sight.alpha);
        Assert.False(pc.zx.activeSelf);
        Host.Click(1);
        Host.Run(0.6f);
        Assert.Equal(60f, pc.mainCamera.fieldOfView, 1);
        Assert.Equal(0f, pc.sight.alpha);
        // onShowButtonPressed opens the scope like a right click. A scoped hit kills at once for
        // 1000 points, and the sight kicks upward, then is back at zero 0.7 s after the shot.
        Program.Call("PlayerController.onShowButtonPressed");
        Host.Run(0.6f);
        Program.Aim("NPC");
        Host.Click(0);
        Assert.Equal(1, pc.killNum);
        Assert.Equal(1000, pc.score);
        Assert.True(pc.zx.activeSelf);
        Host.Run(0.2f);
        Assert.True(pc.sight.transform.localPosition.y > 0);
        Host.Run(0.5f);
        Assert.Equal(Vector3.zero, pc.sight.transform.localPosition);
        Assert.Equal(Vector3.zero, pc.sightBG.transform.localPosition);
        // 每发消耗一发子弹；打空后只响空枪声、打不中；换弹补满
        Assert.Equal((pc.firstAmmo_max - 1f) / pc.firstAmmo_max, Hud.bulletBar.fillAmount, 3);
        pc.firstAmmo_cur = 0;
        Host.Click(1);
        Host.Run(0.6f);
        Program.Aim("NPC");
        Host.Click(0);
        Host.Step();
        Assert.Equal("audio3", AudioPlayController.audioManager.myAudio.lastPlayed.name);
        Assert.All(pc.currentMonsterList, e => Assert.Equal(100, e.blood));
        Program.Call("PlayerController.Record");
        Assert.Equal(1f, Hud.bulletBar.fillAmount);
    }

    [Fact]
    public void EnemyShotsHurtBy20ButNotWhileWalkingAndHp0Loses()
    {
        PlayerController pc = Start(false);
        // Ten kills start the walk to the next stand. While isMoving holds, 50 enemy shots do no
        // damage.
        for (int i = 0; i < 10; i++) Kill(pc);
        while (!SniperMove.Instance.isMoving) Host.Step();
        int hp = pc.curHP;
        ShootAnimation shooter = Object.FindObjectOfType<ShootAnimation>();
        for (int i = 0; i < 50; i++) shooter.Show();
        Assert.Equal(hp, pc.curHP);
        // After 4 s the walk has ended and shots hurt in steps of 20. 300 s of fire bring HP to 0
        // and show the lose view.
        Host.Run(4);
        Assert.False(SniperMove.Instance.isMoving);
        for (int i = 0; i < 50; i++) shooter.Show();
        Assert.True(pc.curHP < hp && pc.curHP % 20 == 0);
        Host.Run(300);
        Assert.True(pc.curHP <= 0);
        Assert.True(Hud.levelOverView.activeSelf && Hud.loseTitle.activeSelf);
    }

    [Theory]
    [InlineData(false, new[] { 10, 20 }, 30)]
    [InlineData(true, new[] { 15, 30, 45 }, 60)]
    public void KillsMoveToTheNextStandsThenWin(bool wow, int[] stands, int win)
    {
        PlayerController pc = Start(wow);
        // next[s] holds the positions enemies must use after the s-th move, where s is the kill
        // count's index in stands.
        GameObject[][] next = { pc.positions2, GameObject.FindGameObjectsWithTag("POS1"), pc.positions3 };
        for (int k = 1; k <= win; k++)
        {
            Kill(pc);
            int s = System.Array.IndexOf(stands, k);
            if (s < 0) continue;
            Host.Step();
            Assert.Equal("进入下一关", Jump);
            Host.Run(5);
            Assert.Equal(s + 1, SniperMove.Instance._Length);
            Assert.All(pc.currentMonsterList, e => Assert.Contains(e.pos, next[s]));
        }
        // Each kill is worth 1000 and each Record costs 500. For example, 30 kills and 2 reloads
        // give 29000.
        Assert.Equal((int)(win * 1000 - pc.recordNum * 500), pc.score);
        Assert.True(Hud.levelOverView.activeSelf && Hud.winTitle.activeSelf);
    }

    [Fact]
    public void BigGunWaitsForCooldownSendsABulletReloadAndHealCount()
    {
        PlayerController pc = Start(false);
        Program.Call("PlayerController.ReHP");
        Assert.Equal(1000, pc.curHP);
        // O is refused before the big-gun wait and accepted after 8 s.
        Host.Key(KeyCode.O);
        Host.Step();
        Assert.Equal(PlayerController.GUN_TYPE.smallgun, pc.gun_type);
        Host.Run(8);
        Host.Key(KeyCode.O);
        Host.Step();
        Assert.Equal(PlayerController.GUN_TYPE.biggun, pc.gun_type);
        Program.Aim("NPC");
        // One frame of held fire launches a JJBulletPlayer. The kill only counts when it arrives
        // within 0.5 s, by which time the bullet is gone.
        Host.Mouse(0, true);
        Host.Step();
        Host.Mouse(0, false);
        Assert.NotNull(Object.FindObjectOfType<JJBulletPlayer>());
        Assert.Equal(0, pc.killNum);
        Host.Run(0.5f);
        Assert.Equal(1, pc.killNum);
        Assert.Null(Object.FindObjectOfType<JJBulletPlayer>());
        Program.Call("PlayerController.Record");
        Kill(pc);
        Assert.Equal(2 * 1000 - 500, pc.score);
        // After 30 s ReHP adds 100, capped at 1000, and an immediate second call changes nothing.
        Host.Run(30);
        int hp = pc.curHP;
        Program.Call("PlayerController.ReHP");
        Assert.Equal(System.Math.Min(1000, hp + 100), pc.curHP);
        hp = pc.curHP;
        Program.Call("PlayerController.ReHP");
        Assert.Equal(hp, pc.curHP);
    }

    [Fact]
    public void WowMachineGunSpendsARoundPerShotClicksEmptyAndReloads()
    {
        PlayerController pc = Start(true);
        Program.Aim("NPC");
        // The first frame spends one round and 0.5 s more leaves 47. No enemy is below 50 blood.
        Host.Mouse(0, true);
        Host.Step();
        Assert.Equal(49, pc.firstAmmo_cur);
        Host.Run(0.5f);
        Assert.Equal(47, pc.firstAmmo_cur);
        Assert.Equal(50, pc.currentMonsterList.Min(e => e.blood));
        // Twelve more seconds empty the magazine, so the last attempt plays audio3 and the muzzle
        // flash is off. A right click reloads to 50 and counts one Record.
        Host.Run(12);
        Host.Mouse(0, false);
        Host.Step(2);
        Assert.Equal(0, pc.firstAmmo_cur);
        Assert.Equal("audio3", AudioPlayController.audioManager.myAudio.lastPlayed.name);
        Assert.False(GameObject.Find("gunFire").GetComponent<MeshRenderer>().enabled);
        Host.Click(1);
        Assert.Equal(50, pc.firstAmmo_cur);
        Assert.Equal(1, pc.recordNum);
    }

    [Fact]
    public void WowBucketBlowsUpAndBoxesCountShotsThenBreak()
    {
        PlayerController pc = Start(true);
        Program.Aim("Bucket");
        Host.Mouse(0, true);
        // Shooting the bucket leaves one Bucket-tagged object and a bmob explosion.
        Host.Step(2);
        Assert.Single(GameObject.FindGameObjectsWithTag("Bucket"));
        Assert.NotNull(GameObject.Find("bmob(Clone)"));
        Host.Mouse(0, false);
        Host.Step(2);
        Program.Aim("Box");
        GameObject box = GameObject.FindGameObjectsWithTag("Box").OrderBy(b => b.transform.position.magnitude).First();
        float z = box.transform.position.z;
        Host.Click(0);
        Host.Step();
        // The nearest box becomes Box2 and is pushed back on z, then becomes Box4. The third hit
        // makes its child rigidbodies non-kinematic with colliders enabled, and 2.1 s later the
        // box is gone.
        Assert.Equal("Box2", box.name);
        Assert.True(box.transform.position.z > z);
        Host.Click(0);
        Host.Step();
        Assert.Equal("Box4", box.name);
        Host.Click(0);
        Assert.All(box.GetComponentsInChildren<Rigidbody>(), r => Assert.False(r.isKinematic));
        Assert.All(box.GetComponentsInChildren<BoxCollider>(), c => Assert.True(c.enabled));
        Host.Run(2.1f);
        Assert.True(box == null);
    }

    [Fact]
    public void WowSniperGunFiresOnlyScopedFor200()
    {
        PlayerController pc = Start(true);
        Host.Run(8);
        // After 8 s ChangeGun sets demage to 200. An unscoped click leaves every enemy at 200
        // blood, while Kill, which scopes for the big gun, gets a kill.
        pc.ChangeGun();
        Assert.Equal(200, pc.demage);
        Program.Aim("NPC");
        Host.Click(0);
        Host.Step();
        Assert.All(pc.currentMonsterList, e => Assert.Equal(200, e.blood));
        Kill(pc);
        Assert.Equal(PlayerController.GUN_TYPE.biggun, pc.gun_type);
    }
}
