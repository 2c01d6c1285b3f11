/*
 * Runs the player side of a first-person shooting game. Mouse and key input in Update and
 * FixedUpdate sets isShoot and calls the fire methods, which spend ammo, cast a ray from the
 * crosshair or scope position and then spawn effects, damage enemies or break props. Enemies spawn
 * onto tagged slot objects: a slot is marked taken by appending "*" to its name, and
 * EnemyWillDestory frees it, counts the kill, advances stages and schedules a respawn. Start sets
 * the static m_PlayerController, and other scripts reach the player through it. The isWOW flag
 * changes fire rate, magazine sizes, damage and which shot method the big gun uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The active weapon. ChangeGun toggles between the two values, and every fire path branches on
    /// it.
    /// </summary>
    public enum GUN_TYPE
    {
        smallgun,
        biggun
    }

    /// <summary>
    /// Whether the scope overlay is shown. Only SetShowSight writes it, and SnipeGunShoot will not
    /// fire while it is false.
    /// </summary>
    bool showSight = false;
    public UISprite sightBG;
    //铁准星
    public UISprite sight;
	public Camera mainCamera;
    public int demage;
	public UILabel timeTX;
	float time = 0f;
	public float maxSeconds;
	public  GameObject[] jjEnemy;
	public  AudioSource shootSound;
	/// <summary>
	/// These four values drive the field-of-view easing in FixedUpdate. SetShowSight sets fromValue
	/// to the current field of view, sets toValue to 10 or 60 and restarts startTime, and the ease
	/// then lasts duration seconds.
	/// </summary>
	float fromValue;
	float toValue;
	float startTime;
	float duration;
    /// <summary>
    /// The active spawn slots, which GetFirstPOS scans. The SetMonster methods replace this array
    /// with positions1, positions2 or positions3.
    /// </summary>
    public GameObject[] positions;//所有点的位置
    public GameObject[] positions1;
    public GameObject[] positions2;//所有点的位置

    public GameObject[] positions3;
    public GUN_TYPE gun_type;
    public bool isShoot = false;
    public bool isSecondGun = false;
    /// <summary>
    /// Holds the time fire has been held, and is compared against attackTime (1 s by default,
    /// changed in WOW mode and by ChangeGun).
    /// </summary>
    private float attackTimer = 0;
    /// <summary>
    /// The scope toggle state for ShootOpen: 0 means the next right click opens the scope and 1
    /// means it closes it. SnipeGunShoot and ChangeGun set it back to 0 after they hide the scope.
    /// </summary>
    private int turnID = 0;
    public GameObject hitMonsterEffcet;
    public GameObject hitMonsterEffcetGround;
    /// <summary>
    /// UpdateAmmo shows the current count over the max for the active gun. Outside WOW mode,
    /// SnipeGunShoot also draws from firstAmmo_cur.
    /// </summary>
    public int firstAmmo_cur = 20;
    public int secondAmmo_cur = 30;
    public int firstAmmo_max = 20;
    public int secondAmmo_max = 30;
    private float attackTime = 1;
    /// <summary>
    /// Counts up while the big gun is held and isSecondGun is false. FixedUpdate switches back once
    /// it passes ChangeGunCDTime + 1, which is 9 s by default.
    /// </summary>
    public float ChangeGunCDTimer = 0f;
    public float ChangeGunCDTime = 8f;
    public float gunSkillTime = 5f;
    public float gunSkillTimer = 0f;
    public GameObject zx;
    public Camera uCamera;
    public static PlayerController m_PlayerController;
    [SerializeField]
    private MeshRenderer[] gunFireRender;
    //枪支火焰材质
    [SerializeField]
    private Texture2D[] uiTexturesList;
    /// <summary>
    /// Limits live enemies. GenerateEnemy increments the current count and EnemyWillDestory
    /// decrements it, and the max is raised at kill thresholds.
    /// </summary>
    public int targetCreatMonsterNum_max = 3;
    public int targetCreatMonsterNum_cur = 0;
    public List<JJEnemyController> currentMonsterList = new List<JJEnemyController>();
    /// <summary>
    /// Set by all three SetMonster methods. Only SetMonster1 checks it, so SetMonster1 runs its
    /// wave at most once and is blocked after either of the other two has run.
    /// </summary>
    bool isTurn = false;
    public JJBulletPlayer jjBullet;
    public Transform shootpos;
    public GameObject bmob;


    public bool isWOW = false;
    /// <summary>
    /// The kills still needed before the level-over view: 30, or 60 in WOW mode. Each enemy death
    /// lowers it by one.
    /// </summary>
    private int shootCount = 30;

    [SerializeField]
    private UnityEngine.UI.Image skillIcon;
    [SerializeField]
    private Sprite[] iconImage;

    public float killNum = 0;
    public float recordNum = 0;
    public int score = 0;
    /// <summary>
    /// Hit points on a 0 to 1000 scale. UpdateHP divides by 1000 for the bar.
    /// </summary>
    public int curHP = 1000;
    public Texture2D[] breakTexList;
    private TweenAlpha hitHpShow;
    private TweenAlpha hitHpShow1;

    /// <summary>
    /// Runs as a coroutine. Before the first yield it sets the singleton, caches the damage tweens,
    /// gathers the slots by tag and applies the WOW settings. After 3 s it shows the banner, and 2
    /// s later it fills the slots and starts the UI cooldowns and the guide.
    /// </summary>
    IEnumerator Start()
    {
        Application.targetFrameRate = 30;
        PlayerController.m_PlayerController = this;
        hitHpShow1 = GameObject.Find("hpDemage1").GetComponent<TweenAlpha>();
        hitHpShow = GameObject.Find("hpDemage").GetComponent<TweenAlpha>();
        startTime = Time.time;
        duration = 0.5f;
        // toValue equals fromValue here, so the SmoothStep in FixedUpdate holds the field of view
        // steady until SetShowSight sets a new target.
        fromValue = mainCamera.fieldOfView;
        toValue = fromValue;
        positions = GameObject.FindGameObjectsWithTag("POS");
        positions1 = GameObject.FindGameObjectsWithTag("POS1");
        // WOW mode fires every 0.2 s, uses 50 and 20 round magazines filled now, and needs 60
        // kills to end the level.
        if (isWOW)
        {
            attackTime = .2f;
            firstAmmo_max = 50;
            secondAmmo_max = 20;
            firstAmmo_cur = firstAmmo_max;
            secondAmmo_cur = secondAmmo_max;
            shootCount = 60;
        }
        yield return new WaitForSeconds(3f);

        GameObject.Find("jump").GetComponent<UILabel>().text = "敌方士兵已进入战场";
        GameObject.Find("jump").GetComponent<TweenAlpha>().enabled = true;
        GameObject.Find("jump").GetComponent<TweenAlpha>().ResetToBeginning();
        yield return new WaitForSeconds(2f);
        // Makes one spawn attempt per slot. GenerateEnemy also stops at targetCreatMonsterNum_max,
        // so with a cap of 3 and five slots only 3 enemies appear.
        for (int i = 0; i < positions.Length; i++)
        {
                GenerateEnemy();
        }

        SetTime(maxSeconds);
        UISceneCommonView.m_UISceneCommonView.AddHPSkill_Init(30f);
        UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_Init(ChangeGunCDTime);
        UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_BeginCD();
        MS_GuideCtrl.Instance.StartGuide(OnGuideComplete);

        // The goal shown is shootCount, which is 30 or 60.
        UISceneCommonView.m_UISceneCommonView.KilledCount_SetGoalKillCount(shootCount);
    }

    void OnGuideComplete()
    {

    }
    /// <summary>
    /// Deals 10000 damage to each listed enemy.
    /// </summary>
    public void DeathAllTest()
    {
        for (int i = 0; i < currentMonsterList.Count; i++)
        {
            
            currentMonsterList[i].GetShot(10000);
        }
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            ChangeGun();

        }

        // In WOW mode a right-button release reloads the small gun. Otherwise it toggles the scope
        // through ShootOpen.
        if (Input.GetMouseButtonUp(1))
        {
            ShootOpen();
        }
        if (Input.GetMouseButtonUp(0))
            m_PlayerController.isShoot = false;

        // A press fires once at once. FixedUpdate sets isShoot on the same press, so held fire
        // then continues on the timer in SniperAttack or WOWAttack. Outside WOW mode, Shoot passes
        // the shot to SnipeGunShoot, which needs the scope open.
        if (Input.GetMouseButtonDown(0))
        {
            if (isWOW)
            {
                if (m_PlayerController.gun_type == GUN_TYPE.smallgun)
                    m_PlayerController.Shoot();
                else
                {
                   m_PlayerController.SnipeGunShoot(); 
                }
            }
            else if (m_PlayerController.gun_type == GUN_TYPE.smallgun)
                m_PlayerController.Shoot();
            else m_PlayerController.Shoot1();
        }

    }
    private void FixedUpdate()
    {
        // Example: scoping from 60 to 10 with duration 0.5 gives t = 0.5 after 0.25 s, and
        // SmoothStep yields 35. Mathf.SmoothStep clamps t, so the field of view rests at the
        // target after 0.5 s.
        float t = (Time.time - startTime) / duration;
        mainCamera.fieldOfView = Mathf.SmoothStep(fromValue, toValue, t);
        UpdateHP();
        if (gun_type == GUN_TYPE.smallgun && ChangeGunCDTimer > ChangeGunCDTime)
        {
        }
        // The big gun times out. After 9 s by default, isSecondGun becomes true and ChangeGun is
        // tried. ChangeGun switches back only if the UI cooldown allows it, and the timer resets
        // either way. While isSecondGun is true, SniperAttack does not auto-fire the big gun.
        if (gun_type == GUN_TYPE.biggun && !isSecondGun)
        {
            ChangeGunCDTimer += Time.deltaTime;
            if (ChangeGunCDTimer > ChangeGunCDTime + 1)
            {
                isSecondGun = true;
                ChangeGun();
                ChangeGunCDTimer = 0;
            }
        }
        if (!isWOW)
        {
            SniperAttack();
        }
        else
        {
            WOWAttack();
        }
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
    /// Handles held fire outside WOW mode. The small gun fires through Shoot every attackTime, and
    /// the big gun fires through Shoot1 every 0.5 s. On release, a partly filled small-gun timer
    /// fires one last shot. For example, holding for 1.3 s fires at just over 1 s and again at
    /// release.
    /// </summary>
    void SniperAttack()
    {
        if (isShoot)
        {

            if (gun_type == GUN_TYPE.smallgun)
            {
                attackTimer += Time.deltaTime;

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
                    attackTimer += Time.deltaTime;

                    if (attackTimer > 0.5f)
                    {
                        Shoot1();
                        attackTimer = 0;
                    }
                }
            }

        }
        else
        {

            if (gun_type == GUN_TYPE.smallgun)
            {

                // attackTimer stays above zero only if fire was held since the last reset, so a
                // release fires one extra shot just once.
                if (attackTimer > 0)
                {
                    Shoot();
                    attackTimer = 0;
                }
            }
            else
            {
                if (attackTimer > 0)
                {
                    attackTimer = 0;
                }
            }
        }
    }


    /// <summary>
    /// Handles held fire in WOW mode with the same timer pattern, using attackTime (1 s or 0.2 s as
    /// ChangeGun set it). While SniperMove reports movement, the scope is hidden and nothing fires.
    /// </summary>
    void WOWAttack()
    {
        if (SniperMove.Instance.isMoving)
        {
            SetShowSight(false);
            return;
        }
        if (isShoot)
        {
            attackTimer += Time.deltaTime;
            if (attackTimer > attackTime)
            {
                if (gun_type == GUN_TYPE.smallgun)
                {
                    Shoot();
                }
                else
                {
                    SnipeGunShoot();
                }
                attackTimer = 0;
            }
        }
        else
        {
            if (attackTimer > 0)
            {
                if (gun_type == GUN_TYPE.smallgun)
                {
                    Shoot();
                }
                else
                {
                    SnipeGunShoot();
                }
                attackTimer = 0;
            }
        }
    }

    /// <summary>
    /// Plays the muzzle flash: it enables the renderers, steps one texture every 0.02 s and then
    /// disables them. Because of the j &lt; Length - 1 check, the last texture is never applied,
    /// but its wait still runs. With 5 textures, textures 0 to 3 show over about 0.1 s.
    /// </summary>
    IEnumerator ShootFire()
    {
        for (int i = 0; i < gunFireRender.Length; i++)
        {
            gunFireRender[i].enabled = true;
        }
        int j = 0;
        while (j < uiTexturesList.Length)
        {
            for (int i = 0; i < gunFireRender.Length; i++)
            {
                if (j < uiTexturesList.Length - 1)
                {
                    gunFireRender[i].material.mainTexture = uiTexturesList[j];
                }
            }
            j++;
            yield return new WaitForSeconds(0.02f);
        }
        for (int i = 0; i < gunFireRender.Length; i++)
        {
            gunFireRender[i].enabled = false;
        }
    }

    /// <summary>
    /// In WOW mode with the small gun, a right click reloads instead of scoping. In every other
    /// case it flips the scope by turnID.
    /// </summary>
    public void ShootOpen()
    {
        if (isWOW)
        {
            if (gun_type == GUN_TYPE.smallgun)
            {
                Record();
                return;
            }
        }

        if (turnID == 0)
        {
            SetShowSight(true);

            turnID = 1;
        }
        else
        {
            SetShowSight(false);

            turnID = 0;

        }
    }

    /// <summary>
    /// Needs SniperMove._Length of at least 1 and runs only while isTurn is false. It calls
    /// GetShot1 on each listed enemy, strips "*" from their slots so those slots count as free,
    /// empties the list, switches to positions2 and spawns into it.
    /// </summary>
    public void SetMonster1()
    {


        if (SniperMove.Instance._Length >= 1)
        {
            if (isTurn) return;
            for (int i = 0; i < currentMonsterList.Count; i++)
            {
                currentMonsterList[i].GetShot1();
                JJEnemyController enemy = currentMonsterList[i];

                enemy.pos.name = enemy.pos.name.Replace("*", string.Empty);
            }

            currentMonsterList.Clear();
            positions = positions2;
            print("ok");
            isTurn = true;

            for (int i = 0; i < positions.Length; i++)
            {
                GenerateEnemy();
            }
        }
    }

    /// <summary>
    /// Same wave switch, but it needs _Length of at least 2, ignores isTurn and moves to
    /// positions1.
    /// </summary>
    public void SetMonster()
    {


        if (SniperMove.Instance._Length >= 2)
        {

            for (int i = 0; i < currentMonsterList.Count; i++)
            {
                currentMonsterList[i].GetShot1();
                JJEnemyController enemy = currentMonsterList[i];
                enemy.pos.name = enemy.pos.name.Replace("*", string.Empty);
            }

            currentMonsterList.Clear();
            positions = positions1;

            print("ok");
            isTurn = true;

            for (int i = 0; i < positions.Length; i++)
            {
                GenerateEnemy();
            }
        }
    }

    /// <summary>
    /// Same as SetMonster, but it moves to positions3.
    /// </summary>
    public void SetMonster3()
    {


        if (SniperMove.Instance._Length >= 2)
        {
            for (int i = 0; i < currentMonsterList.Count; i++)
            {
                currentMonsterList[i].GetShot1();
                JJEnemyController enemy = currentMonsterList[i];
                enemy.pos.name = enemy.pos.name.Replace("*", string.Empty);
            }

            currentMonsterList.Clear();
            positions = positions3;

            print("ok");
            isTurn = true;

            for (int i = 0; i < positions.Length; i++)
            {
                GenerateEnemy();
            }
        }
    }




    /// <summary>
    /// Takes the first free slot and marks it with "*". It creates a random enemy prefab there
    /// (Random.Range with int bounds excludes the upper bound) and links the enemy back to this
    /// player and its slot so EnemyWillDestory can free the slot later. If there is no free slot or
    /// the cap is reached, nothing happens. Invoke calls it by name, so renaming breaks the
    /// respawn.
    /// </summary>
    void GenerateEnemy()
    {
        GameObject pos = GetFirstPOS();
        if (pos != null && targetCreatMonsterNum_cur < targetCreatMonsterNum_max)
        {
            pos.name = pos.name + "*";
            GameObject enemy = Instantiate(jjEnemy[UnityEngine.Random.Range(0, jjEnemy.Length)], pos.transform.position, Quaternion.identity);
            JJEnemyController enemyController = enemy.GetComponent<JJEnemyController>();
            if (isWOW)
            {
                enemyController.blood = 200;
            }

            currentMonsterList.Add(enemyController);
            enemyController.player = this;
            enemyController.pos = pos;
            targetCreatMonsterNum_cur++;

        }

    }
    /// <summary>
    /// Called through Invoke("Jump"), so the name must stay as it is.
    /// </summary>
    void Jump()
    {

        SniperMove.Instance.isMoving1 = true;

    }
    
    /// <summary>
    /// Called with the dying enemy. Outside WOW mode, 10 kills raise the cap to 8 and 20 kills
    /// raise it to 15. In WOW mode, 15, 30 and 45 kills raise it to 15. Each threshold shows the
    /// banner and sets the move flag 2 s later. killNum only grows by 1, so the float equality
    /// checks hit exactly.
    /// </summary>
    public void EnemyWillDestory(GameObject enemy)
    {
        shootCount--;
        killNum++;
        targetCreatMonsterNum_cur--;
        UISceneCommonView.m_UISceneCommonView.KilledCount_Update((int)killNum);
        if (killNum == (isWOW ? 15 : 10))
        {
            targetCreatMonsterNum_max = isWOW ? 15 : 8;
            GameObject.Find("jump").GetComponent<UILabel>().text = "进入下一关";
            GameObject.Find("jump").GetComponent<TweenAlpha>().enabled = true;
            GameObject.Find("jump").GetComponent<TweenAlpha>().ResetToBeginning();
            Invoke("Jump", 2f);

        }
        if (killNum == (isWOW ? 30 : 20))
        {
            targetCreatMonsterNum_max = 15;
            GameObject.Find("jump").GetComponent<UILabel>().text = "进入下一关";
            GameObject.Find("jump").GetComponent<TweenAlpha>().enabled = true;
            GameObject.Find("jump").GetComponent<TweenAlpha>().ResetToBeginning();
            Invoke("Jump", 2f);
        }

        if (isWOW && killNum == 45)
        {

            targetCreatMonsterNum_max = 15;
            GameObject.Find("jump").GetComponent<UILabel>().text = "进入下一关";
            GameObject.Find("jump").GetComponent<TweenAlpha>().enabled = true;
            GameObject.Find("jump").GetComponent<TweenAlpha>().ResetToBeginning();
            Invoke("Jump", 2f);
        }



        // The score is updated before the level-over check, so the final view gets the score that
        // includes this kill.
        UpdateScore();
        if (shootCount <= 0)
        {
            UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(true, score);
        }

        // Frees the slot before scheduling the respawn, so the GenerateEnemy run 2 s later can
        // reuse it.
        JJEnemyController enemyController = enemy.GetComponent<JJEnemyController>();
        GameObject pos = enemyController.pos;
        if (pos != null)
        {
            pos.name = pos.name.Replace("*", string.Empty);
        }

        currentMonsterList.Remove(enemy.GetComponent<JJEnemyController>());
        Invoke("GenerateEnemy", 2f);

    }

    /// <summary>
    /// Returns the first slot whose name has no "*". It returns null when all slots are taken or
    /// the array is empty.
    /// </summary>
    GameObject GetFirstPOS()
    {
        for (int i = 0; i < positions.Length; i++)
        {
            GameObject pos = positions[i];
            if (!pos.name.Contains("*"))
            {
                return pos;
            }
        }
        return null;


    }

    /// <summary>
    /// Handles the big gun outside WOW mode. It plays sound 4, shakes the main camera and casts a
    /// ray through the crosshair zx. On an NPC or ground hit it fires a projectile from shootpos
    /// toward the point. It spends no ammo and applies no damage itself.
    /// </summary>
    public void Shoot1()
    {

        AudioPlayController.audioManager.PlayAudio(4);
        iTween.ShakePosition(Camera.main.gameObject, Vector3.up, 1f);


        // zx is placed in uCamera's space. It is converted to a screen point and then cast from
        // the main camera, so the ray passes where the crosshair appears on screen.
        Vector3 screenPos = uCamera.WorldToScreenPoint(zx.transform.position);
        screenPos.z = 1f;
        Ray ray = Camera.main.ScreenPointToRay(screenPos);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10000f))
        {
            if (hit.collider.CompareTag("NPC"))
            {
                JJBulletPlayer bullet = Instantiate(jjBullet, shootpos.position, Quaternion.identity);
                bullet.transform.LookAt(hit.point);
                bullet.Init(hit.point);
            }
            else if (hit.collider.CompareTag("gound"))
            {

                JJBulletPlayer bullet =
                    Instantiate(jjBullet, shootpos.position, Quaternion.identity);
                bullet.transform.LookAt(hit.point);
                bullet.Init(hit.point);
            }
        }
    }

    /// <summary>
    /// In WOW mode it spends one small-gun round; an empty magazine only plays sound 3. A ray
    /// through zx then damages an NPC's parent JJEnemyController by demage, marks ground hits,
    /// replaces a Bucket with bmob or knocks a Box. The muzzle flash plays even on a miss.
    /// </summary>
    public void Shoot()
    {

        if (isWOW)
        {
            if (firstAmmo_cur <= 0)
            {
                AudioPlayController.audioManager.PlayAudio(3);
                return;
            }

            firstAmmo_cur--;
            UpdateAmmo();
            AudioPlayController.audioManager.PlayAudio(1);
            Vector3 screenPos = uCamera.WorldToScreenPoint(zx.transform.position);
            screenPos.z = 1f;
            Ray ray = Camera.main.ScreenPointToRay(screenPos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 10000f))
            {
                if (hit.collider.CompareTag("NPC"))
                {
                    Instantiate(hitMonsterEffcet, hit.point, Quaternion.identity);
                    Debug.Log("打中");
                    hit.collider.gameObject.GetComponentInParent<JJEnemyController>().GetShot(demage);
                }
                else if (hit.collider.CompareTag("gound"))
                {
                    Instantiate(hitMonsterEffcetGround, hit.point, hitMonsterEffcetGround.transform.rotation);
                }
                else if (hit.collider.CompareTag("Bucket"))
                {
                    Instantiate(bmob, hit.point, Quaternion.identity);
                    Destroy(hit.collider.gameObject);
                }
                else if (hit.collider.CompareTag("Box"))
                {
                    BoxGetShooted(hit.collider.gameObject, hit.point);
                }
            }
            StartCoroutine(ShootFire());
        }
        else
        {
            SnipeGunShoot();
        }
    }

    /// <summary>
    /// A box's name counts its hits: "Box" becomes "Box1", and so on up to "Box4". A hit on a name
    /// containing "4" breaks the box, so a box starting as "Box" breaks on its fifth hit. The
    /// non-breaking path needs a Rigidbody on the box. int.Parse throws if the text after the first
    /// three characters is not an integer.
    /// </summary>
    void BoxGetShooted(GameObject box, Vector3 hitPoint)
    {
        Rigidbody rootRigidbody = box.GetComponent<Rigidbody>();
        if (box.name.Contains("4"))
        {
            // GetComponentsInChildren also returns the root body, so the root gets both the
            // explosion force and the upward push.
            Rigidbody[] rigidbodies = box.GetComponentsInChildren<Rigidbody>();

            Vector3 dir = Vector3.up;
            if (rootRigidbody != null)
            {
                rootRigidbody.isKinematic = false;
                rootRigidbody.AddExplosionForce(180, box.transform.position, 180);
            }

            foreach (Rigidbody r in rigidbodies)
            {
                Debug.Log("刚体");
                var coll = r.gameObject.GetComponent<BoxCollider>();
                if (coll)
                {
                    coll.enabled = true;
                }
                r.constraints = RigidbodyConstraints.None;
                r.useGravity = true;
                r.isKinematic = false;
                r.AddForce(dir * 180);



            }
            Destroy(box, 2f);



        }
        else
        {
            int no = 1;
            if (box.name.Length > 3)
            {
                no = int.Parse(box.name.Substring("Box".Length));
                no++;
            }
            box.name = "Box" + no;

            
            rootRigidbody.AddForce(transform.forward * 180);
            Instantiate(hitMonsterEffcetGround, hitPoint, Quaternion.identity);

        }
    }

    /// <summary>
    /// Fires only with the scope shown. It uses the second magazine in WOW mode and the first
    /// otherwise, and aims through the sight sprite. After the shot, the sight and its background
    /// tween up 45 units as recoil, and the scope closes with turnID reset, so each scoped shot
    /// needs the scope reopened.
    /// </summary>
    public void SnipeGunShoot()
    {
        if (!showSight)
                return;

        int ammo = isWOW ? secondAmmo_cur : firstAmmo_cur;
        if (ammo <= 0)
        {
            AudioPlayController.audioManager.PlayAudio(3);
            return;
        }

        AudioPlayController.audioManager.PlayAudio(15);
        if (isWOW) secondAmmo_cur--; else firstAmmo_cur--;
        UpdateAmmo();
        shootSound.Play();

        Vector3 screenPos = uCamera.WorldToScreenPoint(sight.transform.position);
        screenPos.z = 1f;
        Ray ray = Camera.main.ScreenPointToRay(screenPos);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10000f))
        {
            if (hit.collider.CompareTag("NPC"))
            {
                Instantiate(hitMonsterEffcet, hit.point, Quaternion.identity);
                Debug.Log("打中");
                hit.collider.gameObject.GetComponentInParent<JJEnemyController>().GetShot(demage);
            }
            else if (hit.collider.CompareTag("gound"))
            {
                Instantiate(hitMonsterEffcetGround, hit.point, Quaternion.identity);
            }
            else if (hit.collider.CompareTag("Bucket"))
            {
                Instantiate(bmob, hit.point, Quaternion.identity);
                Destroy(hit.collider.gameObject);
            }
        }
        else
        {

        }

        TweenPosition tw = sightBG.GetComponent<TweenPosition>();
        tw.from = new Vector3(0f, 0f, 0f);
        tw.to = new Vector3(0f, 45f, 0f);
        tw.ResetToBeginning();
        tw.enabled = true;

        TweenPosition tw1 = sight.GetComponent<TweenPosition>();
        tw1.from = new Vector3(0f, 0f, 0f);
        tw1.to = new Vector3(0f, 45f, 0f);
        tw1.ResetToBeginning();
        tw1.enabled = true;
        zx.SetActive(true);
        SetShowSight(false);
        turnID = 0;
    }

    /// <summary>
    /// Toggles the scope without updating turnID, so the next right click may repeat the same
    /// state.
    /// </summary>
    public void onShowButtonPressed()
    {
        Debug.Log("按钮按下");
        SetShowSight(!showSight);
    }
    /// <summary>
    /// Matches the sight's alpha to showSight, so the sight stays invisible after a hide-scale.
    /// </summary>
    public void onSightFinishScale()
    {
        sight.alpha = showSight ? 1 : 0;

    }
    public void onSightPositionChanged()
    {
        //此处绝对位置和BG重合
        TweenPosition tw = sightBG.GetComponent<TweenPosition>();
        // Runs only after the upward recoil tween, whose target y is 45. The reverse tween it
        // starts has y 0, so a second call does nothing and the two tweens do not loop.
        if (tw.to.y != 0)
        {
            tw.from = new Vector3(0f, 45f, 0f);
            tw.to = new Vector3(0f, 0f, 0f);
            tw.ResetToBeginning();
            tw.enabled = true;

            sight.gameObject.transform.position = new Vector3(0f, 0f, 0f);

            TweenPosition tw1 = sight.GetComponent<TweenPosition>();
            tw1.from = new Vector3(0f, 45f, 0f);
            tw1.to = new Vector3(0f, 0f, 0f);
            tw1.ResetToBeginning();
            tw1.enabled = true;
        }
    }

    /// <summary>
    /// Returns early when nothing changes, so the tweens and the field-of-view ease are not
    /// restarted. Showing fades the background 0 to 1, shrinks the sight from scale 5 to 1, aims
    /// the field of view at 10 and hides zx. Hiding reverses these and aims at 60. Capturing the
    /// current field of view lets a toggle in mid-ease continue smoothly.
    /// </summary>
    void SetShowSight(bool show)
    {
        if (showSight == show)
            return;
        showSight = show;
        zx.SetActive(!show);
        TweenAlpha tw = sightBG.GetComponent<TweenAlpha>();
        TweenScale ts = sight.GetComponent<TweenScale>();
        fromValue = mainCamera.fieldOfView;
        if (show)
        {
            Debug.Log("显示");
            tw.from = 0f;
            tw.to = 1f;
            sight.alpha = 1f;
            ts.from = new Vector3(5f, 5f, 1f);
            ts.to = new Vector3(1f, 1f, 1f);
            toValue = 10f;

        }
        else
        {
            tw.from = 1f;
            tw.to = 0f;
            sight.alpha = 0f;
            ts.to = new Vector3(5f, 5f, 1f);
            ts.from = new Vector3(1f, 1f, 1f);
            toValue = 60;
            Debug.Log("隐藏");

        }
        startTime = Time.time;
        tw.ResetToBeginning();
        tw.enabled = true;

        ts.ResetToBeginning();
        ts.enabled = true;
    }

	/// <summary>
	/// Stores the remaining time.
	/// </summary>
	void SetTime(float value)
	{
		time = value ;

		int minute = (int)(value / 60f);
		int second = (int)(value % 60f);
		if(value <= 0)
		{
		}
	}

	/// <summary>
	/// Lowers the stored time by one second.
	/// </summary>
	void StartTimer()
	{
		SetTime (time - 1f);
	}


	/// <summary>
	/// Does nothing unless the UI's switch-gun cooldown starts. In WOW mode the new fire interval
	/// comes from the gun being left: leaving the big gun gives 0.2 s and leaving the small gun
	/// gives 1 s. Switching to the big gun clears isSecondGun to start its timeout. Damage becomes
	/// 500 for either gun, or 200 and 50 in WOW mode.
	/// </summary>
	public void ChangeGun()
	{

        if (!UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_BeginCD())
            return;
		if (isWOW)
		{
			attackTime = gun_type == GUN_TYPE.biggun ? 0.2f : 1;
		}
        SetShowSight(false);
        turnID = 0;
        if (gun_type == GUN_TYPE.smallgun)
        {
            skillIcon.sprite = iconImage[1];
            isSecondGun = false;
            MsZXController.zxController.ChangeGun(1);
			gun_type = GUN_TYPE.biggun;
            demage = isWOW ? 200 : 500;
        }
        else
        {
            skillIcon.sprite = iconImage[0];
            ChangeGunCDTimer = 0;
            MsZXController.zxController.ChangeGun(0);
            gun_type = GUN_TYPE.smallgun;
            demage = isWOW ? 50 : 500;
        }
		UpdateAmmo();

	}

    /// <summary>
    /// Sends the active gun's fill ratio to the UI. For example, 15 of 20 rounds gives 0.75.
    /// </summary>
    void UpdateAmmo()
    {
        if (gun_type == GUN_TYPE.smallgun)
        {
            UISceneCommonView.m_UISceneCommonView.BulletCount_Update((float)firstAmmo_cur / firstAmmo_max);
        }
        else
        {
            UISceneCommonView.m_UISceneCommonView.BulletCount_Update((float)secondAmmo_cur / secondAmmo_max);
        }
    }
 
    /// <summary>
    /// Runs every FixedUpdate. For example, 750 HP gives 0.75.
    /// </summary>
    void UpdateHP()
    {
        UISceneCommonView.m_UISceneCommonView.HPBar_Update(curHP / 1000f);
    }

    /// <summary>
    /// Shows the level-over view as a failure, with the current score.
    /// </summary>
    void Death()
    {
        UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(false, score);
    }

    //补充弹药
    public void Record()
    {
        // Refills only the active gun. The 500 point reload penalty shows up the next time
        // UpdateScore runs, which happens on a kill.
        if (gun_type == GUN_TYPE.smallgun)
        {
            firstAmmo_cur = firstAmmo_max;
        }
        else
        {
            secondAmmo_cur = secondAmmo_max;
        }
        AudioPlayController.audioManager.PlayAudio(2);
        recordNum++;
        UpdateAmmo();
    }

    public void UpdateScore()
    {
        // For example, 12 kills and 3 reloads give 12000 - 1500 = 10500. Enough reloads can make
        // the score negative.
        score = (int)(killNum * 1000 - recordNum * 500);
        UISceneCommonView.m_UISceneCommonView.Score_Update(score);
    }

	//被击中
	public void Hitby(int _demage)
	{
		// Hits are ignored after death and while SniperMove is moving, so Death runs at most once
		// per life.
		if(curHP <= 0)
		{
			return;
		}
        if(SniperMove.Instance.isMoving)
        {
            return;
        }
        ReciveBluetooth.Instance.Hit();
        // Random.Range(0, 10) returns 0 to 9, so n > 7 (8 or 9) plays the crack sound and shakes
        // the camera on 20 percent of hits.
        int n = UnityEngine.Random.Range(0, 10);
        //击中屏幕裂开音效
        if (n > 7)
        {
            AudioPlayController.audioManager.PlayAudio(0);
            iTween.ShakePosition(Camera.main.gameObject, Vector3.up, 1f);
        }
           
        int texIndex = UnityEngine.Random.Range(0, breakTexList.Length);
        hitHpShow1.GetComponent<UITexture>().mainTexture = breakTexList[texIndex];
        hitHpShow1.ResetToBeginning();
        hitHpShow1.enabled = true;
        hitHpShow.ResetToBeginning();
        hitHpShow.enabled = true;
        // HP can go below zero here; only the guard above stops further hits.
        curHP -= _demage;
        UpdateHP();
        if (curHP <= 0)
        {
            Death();
        }
    }

    //回复
    public void ReHP()
    {
        // Heals only when the UI heal cooldown starts. It adds 100 and caps at 1000, so 950
        // becomes 1000.
        if (UISceneCommonView.m_UISceneCommonView.AddHPSkill_BeginCD())
        {
            curHP += 100;
            if (curHP > 1000)
                curHP = 1000;
            UpdateHP();
        }
    }
}
