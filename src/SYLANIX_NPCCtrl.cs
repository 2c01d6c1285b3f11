/*
 * Drives one enemy. It walks by NavMeshAgent to where the player stood and faces the player once
 * in range. It attacks a random one to four times, then retreats to a random point around the
 * player and comes back. Hitby lowers HP. On death it leaves the radar, tells the scene controller
 * and is removed 3.5 seconds later. NearAttack and NearAttack_reset open and close the child
 * Hitpoint's collider, so damage reaches the player only between those two calls.
 */
using UnityEngine;
using UnityEngine.AI;


public class SYLANIX_NPCCtrl : MonoBehaviour
{
    //攻击间隔
    public float attackTimeInterval = 1;

    //攻击距离
    public float attackDistance = 50;

    //NPC的伤害
    [SerializeField]
    private int myDemage;

    [SerializeField]
    private int curHP;

    private Transform playerTrans;

    private Animator animator;

    private float nextAttackTime;

    private float deathTimer;

    private SYLANIX_Hitpoint myHitpoint;

    public Transform shootPos;

    private bool isDeath;

    public int audioID_attack;

    public int audioID_die;

    private NavMeshAgent navMeshAgent;

    [SerializeField]
    private Texture[] skinTextures;

    private SkinnedMeshRenderer skinnedMeshRenderer;

    private int attackedCount;

    private int attackMaxCount;

    [SerializeField]
    private float moveAwayDistance = 15f;

    private bool isRunAway;

    private Vector3 targetPos;

    private float reachDistance;

    private void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        // Needs a child named "Skin" with a SkinnedMeshRenderer.
        skinnedMeshRenderer = transform.Find("Skin").GetComponent<SkinnedMeshRenderer>();
    }

    private void Start()
    {
        myHitpoint = GetComponentInChildren<SYLANIX_Hitpoint>();
        animator = GetComponent<Animator>();

        // The player is found through an object named "mine".
        playerTrans = GameObject.Find("mine").transform;

        if(skinTextures != null && skinTextures.Length > 0)
        {
            skinnedMeshRenderer.materials[0].mainTexture = skinTextures[Random.Range(0, skinTextures.Length)];
        }

        UISceneCommonView.m_UISceneCommonView.Radar_AddEnemy(transform);

        // The integer overload leaves out the upper bound, so the count is 1 to 4.
        attackMaxCount = UnityEngine.Random.Range(1, 5);
        // The target is a snapshot of the player's position and is not updated while the NPC
        // walks.
        targetPos = playerTrans.position;
        reachDistance = attackDistance;
        navMeshAgent.SetDestination(targetPos);
    }

    private void Update()
    {
        if (isDeath)
        {
            // Turning the agent off stops the dying body from sliding along its path.
            navMeshAgent.enabled = false;

            deathTimer += Time.deltaTime;
            if (deathTimer > 3.5f)
            {
                GameObject.Destroy(gameObject);
            }
            return;
        }

        // Only horizontal distance counts: the target's height replaces the NPC's own. From
        // (10,0,0) to (0,5,0) the distance is 10.
        if (Vector3.Distance(new Vector3(transform.position.x, targetPos.y, transform.position.z), targetPos) < reachDistance)
        {
            animator.SetBool("isWalk", false);
            navMeshAgent.enabled = false;

            // A retreat point was reached: aim at the player's current spot again, with the full
            // attack range and a new attack count.
            if (isRunAway)
            {
                isRunAway = false;
                targetPos = playerTrans.position;
                reachDistance = attackDistance;
                attackedCount = 0;
            }
            else
            {
                Vector3 lookPos = new Vector3(playerTrans.position.x, transform.position.y, playerTrans.position.z);
                iTween.LookUpdate(gameObject, lookPos, 5f);

                if (Time.time > nextAttackTime)
                {
                    if (attackedCount >= attackMaxCount)
                    {
                        // After enough attacks it retreats to 80–100% of moveAwayDistance from the
                        // player, and must get within 0.5 of that point.
                        isRunAway = true;
                        targetPos = GetRandomPos(playerTrans.position, moveAwayDistance);
                        reachDistance = 0.5f;
                    }
                    else
                    {
                        animator.SetTrigger("isAttack");
                        nextAttackTime = Time.time + attackTimeInterval;
                        attackedCount++;
                    }
                }
            }

        }
        else
        {
            if (!navMeshAgent.enabled)
            {
                navMeshAgent.enabled = true;
            }
            // Walking waits until the Attack state on layer 0 has left, so a swing is not cut off
            // by movement.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
            {
                animator.SetBool("isWalk", true);
                navMeshAgent.SetDestination(targetPos);
            }
        }
    }

    //受到伤害
    public void Hitby(int _demage)
    {
        // Colliders are turned off again here as well, so later hits on a dead NPC do nothing
        // more.
        if (isDeath)
        {
            SetAllColliderInChildren(false);
            return;
        }

        AudioPlayController.audioManager.PlayAudio(17);

        //扣除血量
        curHP -= _demage;
        // HP can drop below zero. This branch runs once, because isDeath returns early on every
        // later call.
        if (curHP <= 0)
        {
            UISceneCommonView.m_UISceneCommonView.Radar_RemoveEnemy(transform);

            AudioPlayController.audioManager.PlayAudio(audioID_die);

            //移除碰撞
            SetAllColliderInChildren(false);

            //通知杀死一个敌人
            SYLANIX_SceneCtrl.Instance.CheckGameOver();

            isDeath = true;
            animator.SetTrigger("isDie");
        }
    }

    //攻击的时候
    public void NearAttack()
    {
        AudioPlayController.audioManager.PlayAudio(audioID_attack);
        
        //开启我的攻击区域
        myHitpoint.demage = myDemage;
        myHitpoint.GetComponent<BoxCollider>().enabled = true;
    }

    //攻击后重置
    public void NearAttack_reset()
    {
        myHitpoint.GetComponent<BoxCollider>().enabled = false;
    }

    //设置本单位所有子单位的碰撞检测
    void SetAllColliderInChildren(bool enabled)
    {
        Collider[] cols = GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i].enabled = enabled;
        }
    }

    //npc出场音效
    public void PlayOnLoadAudio()
    {
        AudioPlayController.audioManager.PlayAudio(31);
    }

    /// <summary>
    /// Full-circle mode turns forward by a random yaw. Semicircle mode turns the flattened
    /// direction from centerPos toward currPos by up to ±90°, so the point lands on that side. The
    /// length is 80–100% of distance: with 15, the point is 12 to 15 units from the centre.
    /// </summary>
    Vector3 GetRandomPos(Vector3 centerPos, float distance, bool isSemicircle = false, Vector3 currPos = default(Vector3))
    {
        Vector3 randomDir;
        if (isSemicircle)
        {
            randomDir = currPos - centerPos;
            randomDir.y = 0;
            randomDir = randomDir.normalized;

            var rand = Random.Range(-90f, 90f);
            Quaternion rotationStep = Quaternion.Euler(0f, rand, 0f);
            randomDir = rotationStep * randomDir;
        }
        else
        {
            //随机获得一个角度值
            var angle = Random.Range(0f, 360f);
            Quaternion rotationStep = Quaternion.Euler(0f, angle, 0f);
            randomDir = rotationStep * Vector3.forward;
        }

        Vector3 randomPos = randomDir * distance * Random.Range(0.8f, 1f);
        return centerPos + randomPos;
    }
}
