/*
 * Player gun controller, reached as a singleton by NPCs, hitpoints and the scene controller. Each
 * frame it moves the crosshair UI and handles hold-to-fire. The small gun fires bursts of three
 * shots per press. The big gun fires continuously and switches back after five seconds. Shoot
 * spends ammo and casts a ray through the crosshair. The ray damages NPCs, leaves impact effects
 * and sets off buckets, and the shot plays muzzle and tracer visuals. Hitby lowers HP, shows
 * damage overlays and raises OnDie. MoveTo carries the player's parent along a NavMesh path and
 * calls back when it arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class SYLANIX_PlayerCtrl : MonoBehaviour
{
    public static SYLANIX_PlayerCtrl Instance;

    public enum GUN_TYPE { smallgun, biggun }
    public GUN_TYPE gun_type;

    //准星
    public Transform CrossPoint;
    public Transform zxUI;

    /// <summary>
    /// Ammo, HP and cooldown readouts all go through UISceneCommonView.
    /// </summary>
    private Transform target;
    private Vector3 screenPos;
    private Vector3 uiPos;
    private Camera uCamera;

    //发射子弹的引用
    public Transform shootPos;
    public MsBullet bullet;

    //击中时产生的物体
    public GameObject hitMonsterEffcet;
    public GameObject hitMonsterEffcet2;

    //给射线颜色赋予给的层级
    public LayerMask layerList;

    //攻击间隔
    private float nextAttackTime;

    //第二把枪开火
    [SerializeField]
    private GameObject scecondGunFire;

    //切换枪花费的时间
    private const float ChangeGunCDTime = 8f;

    private const float secondGunDurationTime = 5f;

    /// <summary>
    /// A value of 0 on secondGunEndTime means no timed window has begun.
    /// </summary>
    private float secondGunEndTime;

    public int curHP = 1000;
    public int maxHP = 1000;

    public bool isShoot;

    //受伤时的效果
    private TweenAlpha hitHpShow;
    private TweenAlpha hitHpShow1;
    private TweenAlpha hitHpShow2;
    private TweenAlpha hitHpShow3;

    public Texture2D[] breakTexList;

    public event Action OnDie;

    private LineRenderer lr;

    [SerializeField]
    private SYLANIX_GunFireFrameAnimation m_GunFireFrameAnimation;

    private Coroutine shootLineCor;

    private Coroutine secondGunFireCor;

    private NavMeshAgent navMeshAgent;

    private bool isMove;

    /// <summary>
    /// The arrival callback set by MoveTo.
    /// </summary>
    private Action onReach;

    //设定开枪攻击力
    private float attackTimeInterval = 0.1f;
    private int demage = 40;
    private int firstAmmo_cur = 20;
    private int firstAmmo_max = 20;
    private int secondAmmo_cur = 50;
    private int secondAmmo_max = 50;

    /// <summary>
    /// Shots fired in the current small-gun press. Three of them end the burst.
    /// </summary>
    private int smallGunShootedCount;

    private bool isResetSmallGun = true;

    private void Awake()
    {
        // Set in Awake so that other objects can use the instance, and subscribe to OnDie, from
        // their own Start.
        Instance = this;

        // Movement uses the parent's agent, so the whole rig moves and this transform rides with
        // it.
        navMeshAgent = transform.parent.GetComponent<NavMeshAgent>();
    }

    void Start()
    {
        lr = GetComponent<LineRenderer>();

        Application.targetFrameRate = 30;
       
        // The third overlay is optional; the other three objects and uCamera must exist.
        if (GameObject.Find("hpDemage3"))
        {
            hitHpShow3 = GameObject.Find("hpDemage3").GetComponent<TweenAlpha>();
        }
        hitHpShow2 = GameObject.Find("hpDemage2").GetComponent<TweenAlpha>();
        hitHpShow1 = GameObject.Find("hpDemage1").GetComponent<TweenAlpha>();
        hitHpShow = GameObject.Find("hpDemage").GetComponent<TweenAlpha>();
        uCamera = GameObject.Find("uCamera").GetComponent<Camera>();

        UISceneCommonView.m_UISceneCommonView.AddHPSkill_Init(30);
        UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_Init(ChangeGunCDTime);
    }

    // Update is called once per frame
    void Update()
    {
        MoveOnUpdate();

        // The crosshair's world point is projected by the main camera and placed at that screen
        // spot in UI-camera space, with z flattened to 0.
        screenPos = Camera.main.WorldToScreenPoint(CrossPoint.position);
        uiPos = uCamera.ScreenToWorldPoint(screenPos);
        uiPos.z = 0;
        zxUI.position = uiPos;

        if (gun_type== GUN_TYPE.biggun && Time.time > secondGunEndTime)
        {
            // Called with ignoreCD because the gun is big here, so it always changes back to the
            // small gun when the time runs out.
            ChangeGun(true);
        }


        if (isShoot)
        {

            // At 0.1 s a small-gun burst fires at 0, 0.1 and 0.2 s and then stops until the button
            // is released. The big gun skips this check and fires every 0.2 s while held.
            if (Time.time > nextAttackTime && (gun_type != GUN_TYPE.smallgun || isResetSmallGun))
            {
                nextAttackTime = Time.time + attackTimeInterval;
                if(gun_type == GUN_TYPE.smallgun)
                {
                    smallGunShootedCount++;
                    
                    if(smallGunShootedCount >= 3)
                    {
                        isResetSmallGun = false;
                    }
                }

                Shoot();
            }

        }
        else
        {
            // Releasing the button re-arms the burst.
            isResetSmallGun = true;
            smallGunShootedCount = 0;
        }

        // Mouse input is read after the firing block, so a press fires on the next frame. Other
        // code can also set isShoot directly.
        if (Input.GetMouseButtonDown(0))
        {
            isShoot = true;
        }
        if (Input.GetMouseButtonUp(0))
        {
            isShoot = false;
        }
    }

    //移动到目标位置
    public void MoveTo(Vector3 pos, Action onReach)
    {
        this.onReach = onReach;
        isMove = true;
        navMeshAgent.enabled = true;
        navMeshAgent.SetDestination(pos);
    }

    void MoveOnUpdate()
    {
        if (isMove)
        {
            // Arrival needs three things: a finished path query, a remaining distance within the
            // stopping distance, and either no path or zero velocity. Then the agent is turned off
            // and the callback runs once.
            if (!navMeshAgent.pathPending)
            {
                if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
                {
                    if (!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
                    {
                        isMove = false;
                        navMeshAgent.enabled = false;

                        onReach?.Invoke();
                    }
                }
            }
        }
    }

    public void Hitby(int _demage, int _hitID)
    {
        // Once HP is at or below zero, further hits are ignored.
        if (curHP <= 0) return;

        ReciveBluetooth.Instance.Hit();

        curHP -= _demage;
        UpdateHP();

        // Only values 8 and 9 pass, so a hit has a 20% chance of shaking the camera, and never
        // while the scene is moving the player.
        int num = UnityEngine.Random.Range(0, 10);
        if (num > 7 && !SYLANIX_SceneCtrl.Instance.IsMoving)
        {
            AudioPlayController.audioManager.PlayAudio(0);
            iTween.ShakePosition(Camera.main.gameObject, new Vector3(0, 0.3f, 0), 1);
        }

        // hitID chooses the overlay. 0 and 2, the Hitpoint default, show a random crack texture. 1
        // shows the second overlay. Any other value shows the third if it exists.
        if (_hitID == 0 || _hitID == 2)
        {
            int index = UnityEngine.Random.Range(0, breakTexList.Length);
            hitHpShow1.GetComponent<UITexture>().mainTexture = breakTexList[index];

            hitHpShow1.ResetToBeginning();
            hitHpShow1.enabled = true;

            AudioPlayController.audioManager.PlayAudio(0);
        }
        else if (_hitID == 1)
        {
            hitHpShow2.ResetToBeginning();
            hitHpShow2.enabled = true;

            AudioPlayController.audioManager.PlayAudio(0);
        }
        else if (hitHpShow3 != null)
        {
            hitHpShow3.ResetToBeginning();
            hitHpShow3.enabled = true;
        }

        // The base damage overlay restarts on every hit, whatever the hitID.
        hitHpShow.ResetToBeginning();
        hitHpShow.enabled = true;

        if (curHP <= 0)
        {
            OnDie?.Invoke();
        }

    }

    //开枪
    private void Shoot()
    {
        if (curHP <= 0)
        {
            return;
        }

        // With an empty magazine only the empty sound plays: no ray, no effects, no ammo change.
        if ((gun_type == GUN_TYPE.smallgun ? firstAmmo_cur : secondAmmo_cur) <= 0)
        {
            //没子弹的音效
            AudioPlayController.audioManager.PlayAudio(3);
            return;
        }
        else
        {
            if (gun_type == GUN_TYPE.smallgun)
            {
                firstAmmo_cur--;

                //播放小枪的枪声
                AudioPlayController.audioManager.PlayAudio(15);
            }
            else
            {
                secondAmmo_cur--;

                //播放大枪枪声
                AudioPlayController.audioManager.PlayAudio(1);
            }
        }
        UpdateAmmo();

        MsZXController.zxController.PlayAnim();
        // The ray starts from where the crosshair UI appears on screen, so it matches what the
        // player sees, not CrossPoint itself.
        Vector3 pos = uCamera.WorldToScreenPoint(zxUI.position);
        pos.z = 1;
        Ray ray = Camera.main.ScreenPointToRay(pos);
        RaycastHit hit;

        // Rays reach 10000 units and only test layerList, so the tags below only see colliders on
        // those layers.
        if (Physics.Raycast(ray, out hit, 10000, layerList))
        {
            if (hit.collider.CompareTag("npc"))
            {
                GameObject.Instantiate(hitMonsterEffcet, hit.point, Quaternion.identity);
                // The NPC component is searched upward because the collider hit may sit on a child
                // of the NPC.
                hit.collider.gameObject.GetComponentInParent<SYLANIX_NPCCtrl>().Hitby(demage);
            }
            else if (hit.collider.CompareTag("gound"))
            {
                GameObject.Instantiate(hitMonsterEffcet2, hit.point, Quaternion.identity);
            }
            else if (hit.collider.CompareTag("Bucket"))
            {
                hit.collider.GetComponent<SYLANIX_BucketCtrl>().Explode();
            }
        }

        if(gun_type == GUN_TYPE.smallgun)
        {
            m_GunFireFrameAnimation.StartPlayShootFire();
        }
        else
        {
            // Restarting the coroutine keeps the big-gun flash showing for a full 0.2 s after the
            // latest shot.
            if (secondGunFireCor != null)
            {
                StopCoroutine(secondGunFireCor);
                secondGunFireCor = null;
            }
            secondGunFireCor = StartCoroutine(SecondGunFire());
        }

        if (shootLineCor != null)
        {
            StopCoroutine(shootLineCor);
            shootLineCor = null;
        }
        // The tracer runs from the muzzle to CrossPoint for 0.1 s and restarts on each shot.
        shootLineCor = StartCoroutine(ShootLine());
    }

    //上膛
    public void Record()
    {
        // Only the gun in hand is refilled; the other gun keeps its own count.
        if (gun_type == GUN_TYPE.smallgun)
        {
            firstAmmo_cur = firstAmmo_max;
        }
        else
        {
            secondAmmo_cur = secondAmmo_max;
        }
        UpdateAmmo();
        AudioPlayController.audioManager.PlayAudio(2);

        // Each reload costs 500 points in the scene's score.
        SYLANIX_SceneCtrl.Instance.recordNum++;
    }

    //加血
    public void ReHP()
    {
        // The heal happens only when the skill's cooldown starts, that is, when that call returns
        // true.
        if (UISceneCommonView.m_UISceneCommonView.AddHPSkill_BeginCD())
        {
            SYLANIX_SceneCtrl.Instance.reHPNum++;

            //增加生命值
            curHP += (int)(maxHP * 0.1f);
            curHP = (curHP > maxHP) ? maxHP : curHP;
            UpdateHP();
        }
    }

    //换枪
    public void ChangeGun(bool ignoreCD = false)
    {
        if(!ignoreCD)
        {
            // A manual switch is refused while the switch skill is cooling down.
            if (!UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_BeginCD()) return;
        }

        if (gun_type == GUN_TYPE.smallgun) //换大枪
        {
            MsZXController.zxController.ChangeGun(1);

            gun_type = GUN_TYPE.biggun;
            attackTimeInterval = 0.2f;
            demage = 50;
            // The big gun fires slower, every 0.2 s, hits harder at 50, and expires five seconds
            // from now.
            secondGunEndTime = Time.time + secondGunDurationTime;
        }
        else //换小枪
        {
            MsZXController.zxController.ChangeGun(0);

            gun_type = GUN_TYPE.smallgun;
            attackTimeInterval = 0.1f;
            demage = 40;
        }
        // Clearing the timer lets the new gun fire on the next held frame.
        nextAttackTime = 0;

        Debug.Log(gun_type);
        UpdateAmmo();
    }

    void UpdateAmmo()
    {
        if (gun_type == GUN_TYPE.smallgun)
        {
            // The UI gets a fraction of the magazine: 15 of 20 shows as 0.75.
            UISceneCommonView.m_UISceneCommonView.BulletCount_Update((float)firstAmmo_cur / firstAmmo_max);
        }
        else
        {
            UISceneCommonView.m_UISceneCommonView.BulletCount_Update((float)secondAmmo_cur / secondAmmo_max);
        }

    }

    void UpdateHP()
    {
        UISceneCommonView.m_UISceneCommonView.HPBar_Update((float)curHP / maxHP);
    }

    IEnumerator ShootLine()
    {
        lr.enabled = true;
        lr.SetPosition(0, m_GunFireFrameAnimation.transform.position);
        lr.SetPosition(1, CrossPoint.position);
        yield return new WaitForSeconds(0.1f);
        lr.enabled = false;
        shootLineCor = null;
    }

    IEnumerator SecondGunFire()
    {
        scecondGunFire.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        scecondGunFire.SetActive(false);
        secondGunFireCor = null;
    }
}
