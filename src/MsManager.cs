/*
 * Controls the player: walks the parent NavMeshAgent to region points, maps the world crosshair
 * onto the UI camera and fires along the reverse mapping. It also handles the small and big guns,
 * ammo and health, and raises OnDie. Update runs movement first, then the crosshair mapping, then
 * the gun timers. The mouse state is read at the end of Update, so a press takes effect on the
 * next frame. Shoot raycasts from the main camera through the UI crosshair, damages MsMonster and
 * other tagged hits, and restarts the two flash coroutines.
 */
using UnityEngine;
using System.Collections;

public class MsManager : MonoBehaviour {
    public enum GUN_TYPE
    {
        smallgun,
        biggun
    }
    public GUN_TYPE gun_type;
    public Transform CrossPoint;
    public Transform myUIPoint;
    /// <summary>
    /// Field names and defaults set the per-gun values. attackTime is the small gun's seconds
    /// between shots while held, demage is 20 per hit for the small gun and 100 for the big gun,
    /// and gunSkillTime is the big gun's charge time.
    /// </summary>
    Transform target;
    Vector3 screenPos;
    Vector3 uiPos;
    /// <summary>
    /// HP can fall below zero. Hitby ignores further hits once it is at or below zero.
    /// </summary>
    public int curHP = 1000;
    public int maxHP = 1000;

    public float attackTimer;
    public float ChangeGunCDTimer;
    public float attackTime = 1.0f;
    public float ChangeGunCDTime = 8.0f;
    public int demage = 20;

    private int curAmmo=100;
    private int maxAmmo=100;
    /// <summary>
    /// firstAmmo_cur must be above zero for either gun to fire, but only small-gun shots take from
    /// it.
    /// </summary>
    public int firstAmmo_cur=100;
    public int secondAmmo_cur=30;
    public int firstAmmo_max=100;
    public int secondAmmo_max=30;

    public Transform shootPos;
    public MsBullet bullet;
    public GameObject hitMonsterEffcet;
    public GameObject hitMonsterEffcet2;
    public LayerMask layerList;
    Camera uCamera;

    /// <summary>
    /// Charge time of the big gun. It grows while the button is held and resets when it fires.
    /// </summary>
    public float gunSkillTimer=0;
    public float gunSkillTime = 5;

    public GameObject fireHitpoint;

    public event System.Action OnDie;

    public static MsManager msManager;

    public bool isShoot = false;
    TweenAlpha hitHpShow;
    TweenAlpha hitHpShow1;
    TweenAlpha hitHpShow2;
    TweenAlpha hitHpShow3;
    public Texture2D[] breakTexList;

    [SerializeField]
    private RadarView m_RadarView;

    private LineRenderer lr;
    [SerializeField]
    private MeshRenderer[] uiList = null;
    [SerializeField]
    private Texture2D[] uiTexturesList = null;

    private Coroutine shootLine;
    private Coroutine shootFire;
    public bool isSecondGun;

    private UnityEngine.AI.NavMeshAgent navMeshAgent;
    private bool isMove;
    private System.Action onReach;
    void Awake()
    {
        // Assigned in Awake, so other scripts may read msManager from their Start on.
        msManager = this;
        // The agent sits on the parent, so this object must have one, and the walk carries this
        // transform along with it.
        navMeshAgent = transform.parent.GetComponent<UnityEngine.AI.NavMeshAgent>();
    }
    // Use this for initialization
    void Start () {
        lr = GetComponent<LineRenderer>();	
        // All per-frame timers here, and the flash steps in ShootFire, tick at this rate.
        Application.targetFrameRate = 30;
        // hpDemage3 is optional. The other three overlays and uCamera must exist in the scene, or
        // Start throws.
        if(GameObject.Find("hpDemage3")){
        	hitHpShow3 = GameObject.Find("hpDemage3").GetComponent<TweenAlpha>();
        }
        hitHpShow2 = GameObject.Find("hpDemage2").GetComponent<TweenAlpha>();
        hitHpShow1 = GameObject.Find("hpDemage1").GetComponent<TweenAlpha>();
        hitHpShow = GameObject.Find("hpDemage").GetComponent<TweenAlpha>();
        uCamera = GameObject.Find("uCamera").GetComponent<Camera>();

        UISceneCommonView.m_UISceneCommonView.AddHPSkill_Init(30f);
        UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_Init(ChangeGunCDTime);
        // Starts the gun-switch cooldown as soon as the level loads.
        UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_BeginCD();
    }
	
	// Update is called once per frame
	void Update () {
        MoveOnUpdate();
        // Projects CrossPoint to screen space, then back into the UI camera's world at z 0, so
        // myUIPoint draws over the 3D crosshair. Shoot uses the reverse path.
        screenPos = Camera.main.WorldToScreenPoint(CrossPoint.position);
        uiPos = uCamera.ScreenToWorldPoint(screenPos);
        uiPos.z = 0;
        myUIPoint.position = uiPos;
        if (gun_type == GUN_TYPE.biggun && !isSecondGun)
        {
            ChangeGunCDTimer += Time.deltaTime;
            // With the default 8 s cooldown the big gun lasts just over 9 s. isSecondGun is set
            // before calling ChangeGun, so this branch runs once per big-gun period.
            if(ChangeGunCDTimer>(ChangeGunCDTime+1.0f))
            {
                isSecondGun = true;
                ChangeGun();
                ChangeGunCDTimer = 0;
            }

        }
        if (isSecondGun)
        {
            if (fireHitpoint != null)
            {
                fireHitpoint.SetActive(false);
                fireHitpoint.GetComponent<BoxCollider>().enabled = false;
            }
        }
        if (isShoot)
        {
            if (gun_type == GUN_TYPE.smallgun)
            {
                if (fireHitpoint != null)
                {
                    fireHitpoint.SetActive(false);
                }
                gunSkillTimer = 0;
                attackTimer += Time.deltaTime;
                // Holding the button fires once each time more than attackTime has built up. The
                // release branch then fires any part-built shot.
                if (attackTimer > attackTime)
                {
                    Shoot();
                    attackTimer = 0;
                }
            }
            else
            {
                if (!isSecondGun)
                {
                    if (fireHitpoint != null)
                    {
                        fireHitpoint.SetActive(true);                        
                    }
                    gunSkillTimer += Time.deltaTime;
                    // After 5 s of charge, the flame collider is enabled for this frame only. The
                    // next frame's timer is small again, so the else branch turns it off.
                    if (gunSkillTimer > gunSkillTime)
                    {
                        if (fireHitpoint != null)
                        {
                            AudioPlayController.audioManager.PlayAudio(10);
                            fireHitpoint.GetComponent<BoxCollider>().enabled = true;
                        }
                        else
                        {
                            Shoot();
                            Shoot();
                        }
                        gunSkillTimer = 0;
                    }
                    else
                    {
                        if (fireHitpoint != null)
                        {
                            fireHitpoint.GetComponent<BoxCollider>().enabled = false;
                        }
                    }                    
                    attackTimer = 0;
                }
            }
        }
        else
        {
            if (fireHitpoint != null)
            {
                fireHitpoint.SetActive(false);
            }
            if (gun_type == GUN_TYPE.smallgun)
            {
                gunSkillTimer = 0;
                // Any hold time on release fires one shot, so a tap fires on release.
                if (attackTimer > 0)
                {
                    Shoot();
                    attackTimer = 0;
                }
            }
            else
            {
                // Releasing the big gun with any charge fires two shots at once and drops the
                // charge.
                if (gunSkillTimer > 0)
                {
                    Shoot();
                    Shoot();
                    gunSkillTimer = 0;
                }
                attackTimer = 0;
            }
        }

        // Read after the gun logic, so the new state is used on the next frame.
        if (Input.GetMouseButtonDown(0))
        {

            isShoot = true;
        }
        if (Input.GetMouseButtonUp(0))
        {

            isShoot = false;
        }
    }

    /// <summary>
    /// 移动目标物体
    /// </summary>
    public void MoveTo(Vector3 pos, System.Action onReach)
    {
        // The callback is stored until MoveOnUpdate sees arrival. A new MoveTo replaces both
        // target and callback.
        this.onReach = onReach;
        isMove = true;
        navMeshAgent.SetDestination(pos);
    }

    private void MoveOnUpdate()
    {
        if (isMove)
        {
            if (!navMeshAgent.pathPending)
            {
                // Arrival needs a finished path computation, a remaining distance within
                // stoppingDistance, and either no path or zero velocity.
                if (navMeshAgent.remainingDistance<= navMeshAgent.stoppingDistance)
                {
                    if (!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
                    {
                        // Cleared before the callback, so onReach may call MoveTo again.
                        isMove = false;
                        if (onReach != null) onReach();
                    }
                }
            }
        }
    }


    public void Hitby(int _demage, int _hitID)
    {
        if (curHP <= 0)
        {
            return;
        }
        ReciveBluetooth.Instance.Hit();
        curHP -= _demage;

        UpdateHP();

        // Range(0, 10) yields 0 to 9, so 8 or 9 shakes the view: a 20% chance, skipped while
        // walking between regions.
        int num = UnityEngine.Random.Range(0, 10);
        if (num > 7)
        {
            if (!MsCreatMonster.msCreatMonster.IsMoving)
            {
                AudioPlayController.audioManager.PlayAudio(0);
                iTween.ShakePosition(gameObject, Vector3.up, 1);
            }
        }
        // hitID 0 and 2 show the same overlay with a random crack texture. 1 shows its own
        // overlay. Any other value uses the optional hpDemage3 overlay and plays no sound.
        if (_hitID == 0)
        {
            int texIndex = UnityEngine.Random.Range(0, this.breakTexList.Length);
            hitHpShow1.GetComponent<UITexture>().mainTexture = this.breakTexList[texIndex];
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
        else if(_hitID==2)
        {
            int texIndex = UnityEngine.Random.Range(0, this.breakTexList.Length);
            hitHpShow1.GetComponent<UITexture>().mainTexture = this.breakTexList[texIndex];
            hitHpShow1.ResetToBeginning();
            hitHpShow1.enabled = true;
            AudioPlayController.audioManager.PlayAudio(0);
        }
        else
        {
            hitHpShow3.ResetToBeginning();
            hitHpShow3.enabled = true;
        }
        hitHpShow.ResetToBeginning();
        hitHpShow.enabled = true;
        // Raised on the hit that takes HP to zero or below. The guard at the top ignores later
        // hits while HP stays there.
        if (curHP <= 0)
        {
            if (OnDie != null)
            {
                OnDie();
            }
        }
    }

    public void Shoot()
    {
        if (curHP <= 0)
        {
            return;
        }

        // Plays the empty sound and fires nothing, whichever gun is held.
        if (firstAmmo_cur <= 0)
        {
            AudioPlayController.audioManager.PlayAudio(3);
            return;
        }
        if (gun_type == GUN_TYPE.smallgun)
        {
            firstAmmo_cur--;
        }
        AudioPlayController.audioManager.PlayAudio(1);
        UpdateAmmo();
        MsZXController.zxController.PlayAnim();
        Vector3 aimScreenPos = uCamera.WorldToScreenPoint(myUIPoint.position);
        // Rebuilds a screen point from the UI crosshair and casts a 10000-unit ray against
        // layerList only.
        aimScreenPos.z = 1;
        Ray aim = Camera.main.ScreenPointToRay(aimScreenPos);
        RaycastHit hit;
        if (Physics.Raycast(aim, out hit,10000, layerList))
        {
            if (hit.collider.CompareTag("npc"))
            {
                Instantiate(hitMonsterEffcet, hit.point, Quaternion.identity);
                // The npc-tagged collider must carry an MsMonster, and the Bucket-tagged one an
                // MS_Bucket.
                hit.collider.gameObject.GetComponent<MsMonster>().Hitby(demage);
            }
            else if (hit.collider.CompareTag("gound"))
            {
                Instantiate(hitMonsterEffcet2, hit.point, Quaternion.identity);
            }
            else if (hit.collider.CompareTag("Bucket"))
            {
                MS_Bucket bucket = hit.collider.GetComponent<MS_Bucket>();
                bucket.Explode();
            }
        }
        
            if (shootFire != null)
            {
                // Stopping the running flash before restarting keeps two coroutines from switching
                // the same renderers.
                StopCoroutine(shootFire);
                shootFire = null;
            }

            shootFire = StartCoroutine(ShootFire());


        if (shootLine != null)
        {
            StopCoroutine(shootLine);
            shootLine = null;
        }

        shootLine = StartCoroutine(ShootLine());
    }

    /// <summary>
    /// Refills the current gun, and the small-gun ammo that both guns fire on, and counts a reload,
    /// which costs 500 points at the next score update.
    /// </summary>
    public void Record()
    {
        if (gun_type == GUN_TYPE.smallgun)
        {
            firstAmmo_cur = firstAmmo_max;
        }
        else
        {
            secondAmmo_cur = secondAmmo_max;
            firstAmmo_cur = firstAmmo_max;
        }
        UpdateAmmo();
        AudioPlayController.audioManager.PlayAudio(2);
        MsCreatMonster.msCreatMonster.recordNum++;
    }

    public void ReHP()
    {
        if (UISceneCommonView.m_UISceneCommonView.AddHPSkill_BeginCD())
        {
            MsCreatMonster.msCreatMonster.hpNum++;
            // Heals 10% of maxHP, clamped: at 950 of 1000, 950 + 100 = 1050 becomes 1000. It only
            // acts when the UI starts the heal cooldown.
            curHP += (int)(maxHP * 0.1f);
            curHP = curHP > maxHP ? maxHP : curHP;

            UpdateHP();
        }
    }
    public void ChangeGun()
    {
        // Does nothing while the switch skill is on cooldown. The big-gun time starts anew on
        // each switch to it, so the automatic switch-back from Update comes after the cooldown.
        if (UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_BeginCD())
        {
            if (gun_type == GUN_TYPE.smallgun)
            {
                attackTimer = 0;
                isSecondGun = false;
                ChangeGunCDTimer = 0;
                MsZXController.zxController.ChangeGun(1);
                gun_type = GUN_TYPE.biggun;
                // Big-gun hits do 100, five times the small gun's 20.
                demage = 100;
            }
            else
            {
                attackTimer = 0;
                MsZXController.zxController.ChangeGun(0);
                gun_type = GUN_TYPE.smallgun;
                demage = 20;
            }
            UpdateAmmo();
        }
    }
    void UpdateAmmo()
    {
        // The float cast keeps the fraction: 73 of 100 gives 0.73, not integer 0.
        UISceneCommonView.m_UISceneCommonView.BulletCount_Update((float)firstAmmo_cur / firstAmmo_max);
    }

    void UpdateHP()
    {
        UISceneCommonView.m_UISceneCommonView.HPBar_Update((float)curHP / maxHP);
    }

    private IEnumerator ShootLine()
    {
        // Draws a 0.1 s tracer from the first uiList renderer to CrossPoint, so uiList must be
        // non-empty.
        lr.enabled = true;
        lr.SetPosition(0, uiList[0].transform.position);
        lr.SetPosition(1, CrossPoint.position);
        yield return new WaitForSeconds(0.1f);
        lr.enabled = false;
    }

    private IEnumerator ShootFire()
    {
        for (int i = 0; i < uiList.Length; i++)
            uiList[i].enabled = true;

        // Steps every texture across all renderers. Each wait lasts at least one frame, so at 30
        // fps each texture shows for about 0.033 s.
        for (int i = 0; i < uiTexturesList.Length; i++)
        {
            for (int j = 0; j < uiList.Length; j++)
                uiList[j].material.mainTexture = uiTexturesList[i];
            yield return new WaitForSeconds(0.01f);
        }

        for (int i = 0; i < uiList.Length; i++)
            uiList[i].enabled = false;
        shootFire = null;
    }
}
