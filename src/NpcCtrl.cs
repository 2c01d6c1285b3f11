/*
 * Drives one fighter or fish. It wanders between random points around its starting spot and hits
 * the player on a timer when attack is above zero. When Hurt brings its HP to zero it raises OnDie
 * and is destroyed. MoveToPoint and MoveWithFastSpeed put it into a leaving state that stops
 * wandering, attacks and damage; only MoveToPoint runs a callback on arrival.
 */
using System;
using UnityEngine;

/// <summary>
/// 敌机或鱼: 在玩家前方游动, 敌机定时攻击玩家
/// </summary>
public class NpcCtrl : MonoBehaviour
{
    public int MaxHP = 100;

    [SerializeField]
    private float speed = 8;//游动速度
    [SerializeField]
    private float moveRange = 10;//出生点周围游动的范围
    [SerializeField]
    private int attack;//对玩家的伤害, 鱼为0
    [SerializeField]
    private float attackInterval = 3;

    public event Action<NpcCtrl> OnDie;

    private int currHP;
    private bool isDie;
    private bool isLeaving;//飞向黑洞或快速游走
    private Vector3 center;
    private Vector3 targetPos;
    private Action onReach;
    private float nextAttackTime;

    private void Awake()
    {
        currHP = MaxHP;
    }

    private void Start()
    {
        // The wander centre is fixed where the NPC starts, and setting targetPos here makes the
        // first Update pick a wander point at once.
        center = targetPos = transform.position;
        nextAttackTime = Time.time + attackInterval;
    }

    private void Update()
    {
        if (Vector3.Distance(transform.position, targetPos) < 0.01f)
        {
            // A leaving NPC runs its arrival callback once and then stays put; MoveWithFastSpeed
            // sets no callback, so that NPC just idles at its far target.
            if (isLeaving)
            {
                if (onReach != null)
                {
                    Action a = onReach;
                    onReach = null;
                    a();
                }
                return;
            }
            //换一个游动的目标点
            targetPos = center + new Vector3(UnityEngine.Random.Range(-moveRange, moveRange), UnityEngine.Random.Range(-moveRange, moveRange) * 0.5f, UnityEngine.Random.Range(-moveRange, moveRange));
            transform.LookAt(targetPos);
        }
        transform.position = Vector3.MoveTowards(transform.position, targetPos, speed * Time.deltaTime);

        // Fish have attack 0 and never reach this; leaving NPCs stop attacking.
        if (attack > 0 && !isLeaving && Time.time >= nextAttackTime)
        {
            nextAttackTime = Time.time + attackInterval;
            PlayerCtrl.Instance.Hurt(attack);
        }
    }

    public void Hurt(int damage)
    {
        // Leaving NPCs ignore damage, and a dead one ignores further hits before Destroy takes
        // effect.
        if (isDie || isLeaving)
        {
            return;
        }
        currHP -= damage;
        if (currHP <= 0)
        {
            isDie = true;
            if (OnDie != null)
            {
                // OnDie runs before Destroy, so listeners can still read the NPC.
                OnDie(this);
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 飞到指定点, 到达后回调
    /// </summary>
    public void MoveToPoint(Vector3 point, Action onReach, float speed)
    {
        isLeaving = true;
        this.onReach = onReach;
        // Replaces the wander speed for the rest of the NPC's life.
        this.speed = speed;
        targetPos = point;
        transform.LookAt(point);
    }

    /// <summary>
    /// 快速游走
    /// </summary>
    public void MoveWithFastSpeed()
    {
        isLeaving = true;
        // With the default speed of 8 it leaves at 40, heading 1000 units straight ahead.
        speed *= 5;
        targetPos = transform.position + transform.forward * 1000;
    }
}
