/*
 * Keeps one gun's fire rate and magazine. Shoot ignores calls that come before the next allowed
 * time and plays an empty sound when no rounds are left. Otherwise it spends a round, refreshes
 * the bullet bar through Active and asks PlayerCtrl for a normal or a following shot. Cock refills
 * the magazine and refreshes the bar.
 */
using UnityEngine;

/// <summary>
/// 武器: 攻击力, 每秒射击次数, 子弹数量, 普通子弹或跟踪弹
/// </summary>
public class Weapon
{
    public int attack;
    private float shootInterval;
    private int maxBulletCount;
    private int bulletCount;
    private bool isNormalBullet;
    private float nextShootTime;

    public Weapon(int id, int attack, float shootRate, int maxBulletCount, GameObject bulletPrefab, bool isNormalBullet)
    {
        this.attack = attack;
        shootInterval = 1 / shootRate;
        this.maxBulletCount = bulletCount = maxBulletCount;
        this.isNormalBullet = isNormalBullet;
    }

    public void Shoot()
    {
        if (Time.time < nextShootTime)
        {
            return;
        }
        // The wait is charged before the ammo check, so an empty gun's sound also plays at most
        // once per interval.
        nextShootTime = Time.time + shootInterval;
        if (bulletCount <= 0)
        {
            //没子弹的音效
            AudioPlayController.audioManager.PlayAudio(3);
            return;
        }
        bulletCount--;
        Active();
        if (isNormalBullet)
        {
            PlayerCtrl.Instance.ShootBullet();
        }
        else
        {
            PlayerCtrl.Instance.ShootBulletFollowTarget();
        }
    }

    /// <summary>
    /// 上膛
    /// </summary>
    public void Cock()
    {
        bulletCount = maxBulletCount;
        Active();
    }

    /// <summary>
    /// 显示子弹数量
    /// </summary>
    public void Active()
    {
        UISceneCommonView.m_UISceneCommonView.BulletCount_Update(bulletCount / (float)maxBulletCount);
    }
}
