/*
 * Runs the player side of both scene types, branching on TkswzSceneCtrl.Instance.scene_type. Start
 * builds the weapon set and the skill cooldowns for the scene, and Update keeps the NGUI crosshair
 * in step with CrossPoint. Update also returns the space scene's second weapon to the first after
 * a few seconds, drains HP over game time in the fish scene, and attacks every frame while the
 * left mouse button is held. Hurt, AddHP and the shield coroutine share currHP, maxHP and
 * isShield. The skill actions run only when the matching UISceneCommonView BeginCD call returns
 * true. The player ends the game by setting the scene controller's isGameOver flag.
 */
using UnityEngine;

public class PlayerCtrl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so a later Awake on another instance replaces it.
    /// </summary>
    public static PlayerCtrl Instance;//单例

    #region Inspector
    [SerializeField]
    private GameObject bulletPrefab;
    [SerializeField]
    private GameObject bulletFollowPrefab;
    [SerializeField]
    private Transform bulletPos;
    [SerializeField]
    private Transform CrossPoint;
    [SerializeField]
    private Camera uCamera;//NGUI摄像机
    [SerializeField]
    private Transform myUIPoint;
    [SerializeField]
    private LayerMask layerList;
    [SerializeField]
    private GameObject hitMonsterEffcet;//打到怪物的特效
    [SerializeField]
    private GameObject hitMonsterEffcet1;//打到怪物的特效
    /// <summary>
    /// Time.time before which the fish-mode HP drain does not run again.
    /// </summary>
    private float nextCountDownTime = 0;

    /// <summary>
    /// Seconds of game time over which the fish-mode drain takes HP from maxHP down to zero.
    /// </summary>
    private float gameTimeLimit = 180;
    private float countDownInterval = 1;
    //剩余时间
    private float m_PrevTimeRemain = 0;
    #endregion

    [SerializeField]
    private TK_WavesView waves;//水波

    [SerializeField]
    private RawImageAnimation shieldEffect;//护盾特效
    /// <summary>
    /// True only while OpenShieldCor is between its start and its end; Hurt absorbs every hit while
    /// it is set.
    /// </summary>
    private bool isShield;
    private const float ShieldDuration = 10;//护盾持续时间

    //战机技能CD
    private const float TK_ShieldCD = 30;

    private int maxHP;//当前最大血量
    private int currHP;//当前血量
    /// <summary>
    /// Index into hasWeapons; it can only become 1 in the space scene, whose array has two entries.
    /// </summary>
    private int currWeaponIndex;//当前武器的索引
    /// <summary>
    /// 当前拥有的武器
    /// </summary>
    private Weapon[] hasWeapons;

    //战机切换武器的时间
    private const float TK_SwitchGunCD = 10;

    //第二把武器的持续时间
    private float secondGunBeginTime;
    /// <summary>
    /// Seconds weapon 1 stays selected before Update switches back to weapon 0.
    /// </summary>
    private float secondGunDuration = 5;

    //单人版加血和2倍持续时间
    private const float Fish_SwitchGunCD = 20;
    private const float Fish_AddHPCD = 60;

    /// <summary>
    /// Damage flash played on every unshielded hit; hitHpShow1 is the occasional crack overlay.
    /// </summary>
    private TweenAlpha hitHpShow;
    private TweenAlpha hitHpShow1;
    public Texture2D[] breakTexList;
    public MsZXController msZX;

    /// <summary>
    /// Found only in the fish scene, where it is played by Fish_BigShoot.
    /// </summary>
    ParticleSystem m_BigmoveEffect;//大绝招
    /// <summary>
    /// Target chosen by Attack for weapon 1 and read later by ShootBulletFollowTarget.
    /// </summary>
    private Transform npcTrans;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // The overlays are looked up by object name, so the scene needs objects named "hpDemage"
        // and "hpDemage1" that carry TweenAlpha.
        hitHpShow1 = GameObject.Find("hpDemage1").GetComponent<TweenAlpha>();
        hitHpShow = GameObject.Find("hpDemage").GetComponent<TweenAlpha>();
        switch (TkswzSceneCtrl.Instance.scene_type)
        {
            case Scene_TYPE.space:
                {
                    //初始化武器
                    hasWeapons = new Weapon[2];
                    hasWeapons[0] = new Weapon(1, 50, 10, 60, bulletPrefab, true);
                    hasWeapons[1] = new Weapon(2, 100, 2, 60, bulletFollowPrefab, false);

                    // In the space scene the AddHP skill slot holds the shield cooldown, used by
                    // OpenShield.
                    UISceneCommonView.m_UISceneCommonView.AddHPSkill_Init(TK_ShieldCD);
                    UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_Init(TK_SwitchGunCD);
                    // Only the space scene subscribes, so level changes reset the player only
                    // there.
                    TkswzSceneCtrl.Instance.OnChangeLevel += OnOnChangeLevel;
                    break;
                }
            case Scene_TYPE.fish:
                {
                    hasWeapons = new Weapon[1];
                    hasWeapons[0] = new Weapon(1, 30, 5, 50, bulletPrefab, true);

                    UISceneCommonView.m_UISceneCommonView.AddHPSkill_Init(Fish_AddHPCD);
                    UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_Init(Fish_SwitchGunCD);//切换大绝招

                    // Repeats every 10 s from now for as long as the component lives.
                    InvokeRepeating("PlayerBubbleAudio", 0, 10);
                    m_PrevTimeRemain = gameTimeLimit;//初始化剩余时间
                    // The effect must be a child named "effect_bigmove" directly under the main
                    // camera.
                    m_BigmoveEffect = Camera.main.transform.Find("effect_bigmove").GetComponent<ParticleSystem>();
                }
                break;
        }

        // Both scenes start on weapon 0 with 1000 of 1000 HP.
        currWeaponIndex = 0;
        currHP = maxHP = 1000;
    }

    private void Update()
    {
        // Main camera world point, then screen pixel, then NGUI camera world point, with z
        // flattened so the UI marker stays on the UI plane.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(CrossPoint.position);
        Vector3 worldPos = uCamera.ScreenToWorldPoint(screenPos);//NGUI世界
        worldPos.z = 0;
        myUIPoint.position = worldPos;

        // Index 1 exists only in the space scene. The revert passes ignoreCD so it neither needs
        // nor starts the switch cooldown.
        if (currWeaponIndex == 1 && Time.time > secondGunBeginTime + secondGunDuration)
        {
            SwitchGunByIndex(0, true);
        }

        //游戏时间减少hp
        if (TkswzSceneCtrl.Instance.scene_type == Scene_TYPE.fish && !TkswzSceneCtrl.Instance.isGameOver && Time.time > nextCountDownTime)
        {
            // The loss equals the drop in time-scaled HP since the last tick, with both values
            // truncated. For example, with 1000 HP and a 180 s limit, prev 180 gives 1000 and
            // remain 178.8 gives 993, so 7 HP is lost. The drain over the full limit adds up to
            // maxHP.
            float remainTime = gameTimeLimit - TkswzSceneCtrl.Instance.GameTime;
            currHP -= (int)(m_PrevTimeRemain / gameTimeLimit * maxHP) - (int)(remainTime / gameTimeLimit * maxHP);
            currHP = currHP < 0 ? 0 : currHP;
            //刷新剩余时间
            m_PrevTimeRemain = remainTime;

            // Ticks run at most once per countDownInterval (1 s), throttled by nextCountDownTime.
            UISceneCommonView.m_UISceneCommonView.HPBar_Update(currHP / (float)maxHP);
            // Here the level-over view gets true, while death in Hurt passes false.
            if (currHP <= 0) {
                TkswzSceneCtrl.Instance.isGameOver = true;//游戏结束
                UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(true, TkswzSceneCtrl.Instance.Score);
            }
            nextCountDownTime = Time.time + countDownInterval;
        }
        // GetMouseButton reports true on every frame the button is held, so Attack is called each
        // such frame.
        if (Input.GetMouseButton(0))
        {
            Attack();//发射炮弹
        }
    }

    /// <summary>
    /// 收到子弹伤害的时候
    /// </summary>
    /// <param name="damage"></param>
    public void Hurt(int damage)
    {
        // No damage is taken once the game or the level has ended.
        if (TkswzSceneCtrl.Instance.isGameOver)
        {
            return;
        }
        // The shield takes the whole hit: it plays a sound and the wave effect, and HP is left
        // unchanged.
        if (isShield)
        {
            Debug.Log("护盾被击中");
            AudioPlayController.audioManager.PlayAudio(21);
            waves.Show();
            return;
        }
        currHP -= damage;
        currHP = currHP < 0 ? 0 : currHP;
        ReciveBluetooth.Instance.Hit();
        AudioPlayController.audioManager.PlayAudio(22);
        //NGUI受伤显示
        int num = UnityEngine.Random.Range(0, 10);
        // Random.Range(0, 10) gives 0 to 9, so only 8 or 9 pass: a 20% chance of the crack
        // overlay, a random texture and a camera shake.
        if (num > 7)
        {
            // breakTexList needs at least one texture for this index to be valid.
            int texIndex = UnityEngine.Random.Range(0, breakTexList.Length);
            hitHpShow1.GetComponent<UITexture>().mainTexture = breakTexList[texIndex];
            hitHpShow1.ResetToBeginning();
            hitHpShow1.enabled = true;
            AudioPlayController.audioManager.PlayAudio(0);
            iTween.ShakePosition(Camera.main.gameObject, Vector3.up, 1);
        }
        // The damage flash is restarted from the beginning on every unshielded hit.
        hitHpShow.ResetToBeginning();
        hitHpShow.enabled = true;
        //更新界面的血量
        UISceneCommonView.m_UISceneCommonView.HPBar_Update(currHP / (float)maxHP);

        // The clamp above makes exact zero the death test, and the isGameOver check at the top
        // keeps the view from being shown again on later hits.
        if (currHP == 0)
        {
            TkswzSceneCtrl.Instance.isGameOver = true;//游戏结束
            UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(false, TkswzSceneCtrl.Instance.Score);
        }
    }

    /// <summary>
    /// 战机切换子弹
    /// </summary>
    public void SwitchGun()
    {
        switch (TkswzSceneCtrl.Instance.scene_type)
        {
            // In the fish scene the switch button fires the big shot instead of changing weapons.
            case Scene_TYPE.fish:
                Fish_BigShoot();
                break;
            // Cycles 0 → 1 → 0 through the space weapons, with the cooldown checked inside
            // SwitchGunByIndex.
            case Scene_TYPE.space:
                //玩家切换武器
                currWeaponIndex++;
                if (currWeaponIndex >= hasWeapons.Length)
                {
                    currWeaponIndex = 0;
                }
                SwitchGunByIndex(currWeaponIndex);
                break;
        }
    }

    /// <summary>
    /// 捕鱼游戏来个大的射击
    /// </summary>
    void Fish_BigShoot()
    {
        if (TkswzSceneCtrl.Instance.isGameOver)
        {
            return;
        }
        // Shares the switch-gun skill's cooldown and does nothing while that cooldown refuses.
        if (!UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_BeginCD())
        {
            return;
        }
        m_BigmoveEffect.Play();
        AudioPlayController.audioManager.PlayAudio(23);
        Transform[] npcs = TkswzSceneCtrl.Instance.GetNpcsInCamera();
        // GetNpcsInCamera returns null rather than an empty array when no NPC is visible.
        if (npcs != null)
        {
            for (int i = 0; i < npcs.Length; i++)
            {
                GameObject effect = Instantiate(hitMonsterEffcet1);
                effect.transform.SetParent(uCamera.transform.parent);
                // A random roll so repeated hit effects don't look identical.
                effect.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0f, 360));
                SetNGUIPosByWorldPos(effect.transform, npcs[i].transform.position);

                // Each visible NPC takes six times the current weapon's attack.
                npcs[i].GetComponent<NpcCtrl>().Hurt(hasWeapons[currWeaponIndex].attack * 6);
            }
        }
    }

    /// <summary>
    /// 通过世界坐标设置NGUI位置
    /// </summary>
    void SetNGUIPosByWorldPos(Transform uiTrans, Vector3 worldPos)
    {
        // Projects a world point through the main camera to screen space, then through the NGUI
        // camera, and expresses the result in that camera's local space for use as the UI object's
        // localPosition.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        screenPos.z = 0;
        Vector3 targetWorldPos = uCamera.ScreenToWorldPoint(screenPos);//NGUI世界
        targetWorldPos = uCamera.transform.InverseTransformPoint(targetWorldPos);
        uiTrans.localPosition = targetWorldPos;
    }

    /// <summary>
    /// 通过索引直接切换武器
    /// </summary>
    /// <param name="index"></param>
    private void SwitchGunByIndex(int index, bool ignoreCD = false)
    {
        // Automatic switches (timeout revert, level change) pass ignoreCD = true; player-initiated
        // switches must start the cooldown.
        if (!ignoreCD)
        {
            if (!UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_BeginCD())
            {
                return;
            }
        }
        currWeaponIndex = index;
        msZX.ChangeGun(index);
        // Selecting weapon 1 starts its timed window and cocks it.
        if (index == 1)
        {
            secondGunBeginTime = Time.time;
            hasWeapons[index].Cock();
        }
        hasWeapons[index].Active();
    }

    /// <summary>
    /// 发射子弹
    /// </summary>
    public void Attack()
    {
        if (TkswzSceneCtrl.Instance.isGameOver)
        {
            return;
        }
        // The follow weapon fires only when a visible target exists; that target is kept in
        // npcTrans for ShootBulletFollowTarget.
        if (TkswzSceneCtrl.Instance.scene_type == Scene_TYPE.space && currWeaponIndex == 1)
        {
            npcTrans = TkswzSceneCtrl.Instance.GetNpcInCamera();
            if (npcTrans == null)
            {
                Debug.Log("没目标");
                return;
            }
        }
        // Weapon 0 is used in both scenes, and weapon 1 only in the space scene.
        hasWeapons[currWeaponIndex].Shoot();//游戏默认是基础子弹
    }

    /// <summary>
    /// 子弹上膛
    /// </summary>
    public void Cock()
    {
        //默认是基础子弹
        hasWeapons[currWeaponIndex].Cock();
        AudioPlayController.audioManager.PlayAudio(2);
    }

    /// <summary>
    /// 技能加血
    /// </summary>
    public void AddHP()
    {
        // In the fish scene this is the AddHP skill slot's action, because OpenShield returns
        // early there.
        if (UISceneCommonView.m_UISceneCommonView.AddHPSkill_BeginCD())
        {
            // Heals 10% of maxHP, capped at maxHP: 950 + 100 = 1050, clamped to 1000.
            currHP += (int)(maxHP * 0.1f);
            currHP = currHP > maxHP ? maxHP : currHP;
            UISceneCommonView.m_UISceneCommonView.HPBar_Update(currHP / (float)maxHP);
        }
    }

    public void OpenShield()
    {
        // No shield in the fish scene; its AddHP slot is the heal.
        if (TkswzSceneCtrl.Instance.scene_type == Scene_TYPE.fish)
        {
            return;
        }
        if (UISceneCommonView.m_UISceneCommonView.AddHPSkill_BeginCD())
        {
            StartCoroutine(OpenShieldCor());
        }
    }

    /// <summary>
    /// The clip is set and played directly on myAudio, so the Stop at the end silences the same
    /// source.
    /// </summary>
    System.Collections.IEnumerator OpenShieldCor()
    {
        AudioPlayController.audioManager.myAudio.clip =
        AudioPlayController.audioManager.audioList[20];
        AudioPlayController.audioManager.myAudio.Play();

        isShield = true;
        shieldEffect.Play();

        // The shield stays up for ShieldDuration (10 s) before the effect and the flag are
        // cleared.
        yield return new WaitForSeconds(ShieldDuration);
        shieldEffect.Stop();
        isShield = false;

        AudioPlayController.audioManager.myAudio.Stop();
    }

    /// <summary>
    /// 发射子弹
    /// </summary>
    public void ShootBullet()
    {
        MsZXController.zxController.PlayAnim();
        // The fish scene uses a hitscan: the bullet object is spawned without Init, and damage
        // comes from the raycast.
        if (TkswzSceneCtrl.Instance.scene_type == Scene_TYPE.fish)
        {
            AudioPlayController.audioManager.PlayAudio(20);
            GameObject bullet = Instantiate(bulletPrefab, bulletPos.position, Quaternion.identity);
            bullet.transform.LookAt(CrossPoint);
            // Converts the NGUI crosshair back to a screen pixel and casts a ray from the main
            // camera through that pixel.
            Vector3 uiScreenPos = uCamera.WorldToScreenPoint(myUIPoint.position);
            uiScreenPos.z = 1;
            Ray uiRay = Camera.main.ScreenPointToRay(uiScreenPos);
            RaycastHit hit;
            if (Physics.Raycast(uiRay, out hit, 10000, layerList))
            {
                // Only npc-tagged colliders take damage; other layers in layerList just block the
                // ray.
                if (hit.collider.CompareTag("npc"))
                {
                    // The NGUI-parented effect is used when assigned; otherwise the world-space
                    // effect is placed at the hit point.
                    if (hitMonsterEffcet1 != null)
                    {
                        GameObject effect = Instantiate(hitMonsterEffcet1);
                        effect.transform.SetParent(uCamera.transform.parent);
                        effect.transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360));

                        SetNGUIPosByWorldPos(effect.transform, hit.point);
                    }
                    else
                    {
                        Instantiate(hitMonsterEffcet, hit.point, Quaternion.identity);
                    }
                    hit.collider.GetComponent<NpcCtrl>().Hurt(hasWeapons[currWeaponIndex].attack);
                }
            }
        }
        else
        {
            AudioPlayController.audioManager.PlayAudio(1);
            //子弹是由屏幕坐标的NGUI转过来的
            GameObject bullet = Instantiate(bulletPrefab, bulletPos.position, Quaternion.identity);
            bullet.transform.LookAt(CrossPoint);
            // Init sets the attack, which starts the bullet moving and sets its 0.3 s lifetime.
            bullet.GetComponent<TK_BulletCtrl>().Init(hasWeapons[currWeaponIndex].attack, null);
        }
    }

    public void ShootBulletFollowTarget()
    {
        if (TkswzSceneCtrl.Instance.scene_type == Scene_TYPE.fish)
        {
            AudioPlayController.audioManager.PlayAudio(1);
        }
        else
        {
            AudioPlayController.audioManager.PlayAudio(1);
        }
        MsZXController.zxController.PlayAnim();
        GameObject bullet = Instantiate(bulletFollowPrefab, bulletPos.position, Quaternion.identity);
        TK_FollowBulletCtrl bulletCtrl = bullet.GetComponent<TK_FollowBulletCtrl>();
        // npcTrans comes from the last Attack; if that NPC is gone, the bullet just flies
        // straight.
        bulletCtrl.Init(npcTrans, hasWeapons[currWeaponIndex].attack, null);
    }

    /// <summary>
    /// 鱼猴游泳声音一直响
    /// </summary>
    void PlayerBubbleAudio()
    {
        AudioPlayController.audioManager.PlayAudio(21);
    }

    /// <summary>
    /// 转换到下一关
    /// </summary>
    /// <param name="levelIndex"></param>
    void OnOnChangeLevel(int levelIndex)
    {
        //捕鱼要有残留
        if (TkswzSceneCtrl.Instance.scene_type == Scene_TYPE.fish)
        {
            return;
        }
        //切换下一关后血量恢复自动恢复
        currHP = maxHP;
        UISceneCommonView.m_UISceneCommonView.HPBar_Update(currHP / (float)maxHP);

        //重置武器
        currWeaponIndex = 0;
        hasWeapons[0].Cock();
        hasWeapons[1].Cock();
        SwitchGunByIndex(currWeaponIndex, true);

        //重置技能CD
        UISceneCommonView.m_UISceneCommonView.AddHPSkill_ResetCD();
        UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_ResetCD();
    }
}
