/*
 * Runs one tower-defence level as a singleton reachable through us. Start sets up skill cooldowns
 * and, after 5 seconds, the guide. Update does nothing until IsCatch is true; it then reads keys A
 * and S and the mouse, refreshes the boss and tower bars, and ends the game on tower death or
 * after wave 20. A wave starts when ListenerAnimator sets Shenmegui: Update then invokes JustCreat
 * every 7 seconds, spawning one monster per spawn point on each call, WaveNum calls in all.
 * Moveing raises WaveNum and sets WaveAdd when MonsterClone empties, and it reports each kill for
 * scoring.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Vuforia;


public class DefensiveTowerGameManager : MonoBehaviour
{

	/// <summary>
	/// Assigned in Awake; Bullet, Moveing and ListenerAnimator reach this manager only through it.
	/// </summary>
	public static DefensiveTowerGameManager us;
	//获取伤害
	public float HeadTowerHp = 1000;

	public float Aggressivity;

	private int Defense_Coefficient = 10;

	/// <summary>
	/// Rounds in the magazine: Shoot spends one, ChangBullet refills to 30, and UpdateAmmo shows
	/// Bulletnum / 30 as a fraction.
	/// </summary>
	public int Bulletnum = 30;

	public Transform Attacked;

	public GameObject Attacked_Eff;

	public Transform Endpostion;

	public TowerAttack[] taList;
	public int WaveNum;

	/// <summary>
	/// Only regular monsters from JustCreat are added here; bosses are not, and Moveing removes
	/// each one on death.
	/// </summary>
	public List<GameObject> MonsterClone = new List<GameObject>(); //生成怪物的集合

	public bool JustCreatMonster = false;
	//定义波数的数
	public string[] Number = { "凑数", "一", "二", "三", "四", "五", "六", "七", "八", "九", "十", "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十" };
	/// <summary>
	/// Set by Moveing when a wave is cleared; while it is true, Update shows the next wave label
	/// and runs the interlude timer.
	/// </summary>
	public bool WaveAdd = false;
	public bool WavePass;
	public Animator WaveAnimation;
	public float InterludeDelay = 0;
	/// <summary>
	/// Set by ListenerAnimator.JustCreatMonster; Update starts the next wave when it sees this flag
	/// true.
	/// </summary>
	public bool Shenmegui = false;

	public float _MonsterAttack = 10;

	public float _MonsterHp = 30;

	public float _BossAttack = 10;
	public float _BossHp = 500;

	/// <summary>
	/// Counts JustCreat calls in the current wave and scales the stats of what each call spawns; it
	/// resets to 0 after the wave's last call.
	/// </summary>
	private int _monsterDegree = 0;




	//怪物出生地
	public Transform[] MonsterCreat;

	public GameObject[] Monsters;





	//怪物前往的地方
	public Transform _ExitPos;
	public Text CheckPoint;

	//Boss出生地
	public Transform[] BossPostion;
	public bool IsOver;

	//Boss
	public GameObject[] BossMonster;

	public GameObject Chuizi;


	public GameObject[] MonsterEff;

	private Coroutine m_ShootLineCor;

    public AudioClip[] _audioList;

    public AudioSource _audio;

	//开枪射出的线位置
	public Transform _lineStarttran;

    public LineRenderer _lineShoot;

	[SerializeField]
	private SYLANIX_GunFireFrameAnimation m_GunFireFrameAnimation;

	public bool IsCatch = false;

	public Image BossHp;

	public Image TowerHp;

	private float Bosshp;

	private Moveing m_Boss;

	public Camera _cam;
    //防御等级
    public Text DefNum;
	public Text DefNum1;
	public Text CurBulletnum;
	public Text CurWave;

	public GameObject NoneBullet;

	//胜利背景
	public Image Success;

	public GameObject BackGound;

	public Animator SuccessAnim;
	public Animator FailAnim;


	public float GameMinuteTime;//以分钟为单位的关卡时间

	public float GameSimTime;//游戏时间

	public Text UsingTime;

	public Text UsingTime1;

	public Animation HeadquartersTower;

	public Transform Aimpos;

	public Camera uCamera;

	public bool _catchImage;

	public LayerMask NPCMask;

	public bool IsElectricOpen;

	public bool IsFireOpen;

	public bool IsBowOpen;

	private float time;

	void Awake()
	{
		us = this;
		IsCatch = false;
	}

    public Text LostHp;

    public Text LostHp1;

	// Use this for initialization
	IEnumerator Start()
	{
		// Sets the Vuforia camera to continuous autofocus before anything else starts.
		CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
		_audio = GetComponent<AudioSource>();

		JustCreatMonster = false;
		WaveNum = 1;//波数
		WaveAdd = false;
		WaveAnimation.SetBool("Delay", true);
		Shenmegui = false;
		IsOver = false;
		_BossAttack = 10;
		_BossHp = 500;
        Shuijing.color = new Color(1, 1, 1, 1);

		UISceneCommonView.m_UISceneCommonView.AddHPSkill_Init(30);
		UISceneCommonView.m_UISceneCommonView.AddHPSkill_BeginCD();

		UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_Init(20);
		UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_BeginCD();

		UISceneCommonView.m_UISceneCommonView.KilledCount_SetGoalKillCount(20);

		// Start runs as a coroutine, so this wait delays only the guide and the crystal rotation,
		// not the frame loop.
		yield return new WaitForSeconds(5);

		MS_GuideCtrl.Instance.StartGuide(OnGuideComplete);

		InvokeRepeating("AAAA",3,3);
	}

	void AAAA() {
		// The int overload excludes the upper bound, giving a whole-degree yaw from 0 to 359.
		float y = UnityEngine.Random.Range(0, 360);
		TowerShuijin.localRotation = Quaternion.Euler(TowerShuijin.eulerAngles.x, y, TowerShuijin.eulerAngles.z);
	}

	void OnGuideComplete()
	{
	}

	public GameObject Tower_eff;
	public Transform Tower_tran;
	public Transform TowerShuijin;
	public Material Shuijing;

	/// <summary>
	/// Called once per monster death from Moveing, so the kill count and score change here before
	/// each TowerAttack in taList drops the object.
	/// </summary>
	public void RemoveTargetFormTaList(GameObject obj)
	{
        killNum++;

        UpdateScore();

		for (int i = 0; i < taList.Length; i++)
		{
			taList[i].RemoveTarget(obj);
		}


	}

	public void JustCreat()
	{
		if (!IsOver)
		{

			_monsterDegree++;
            _audio.PlayOneShot(_audioList[14]);

			for (int i = 0; i < MonsterCreat.Length; i++)
			{
				// Integer Range excludes the top value, so the index always falls inside Monsters.
				int monsterIndex = UnityEngine.Random.Range(0, Monsters.Length);

				GameObject monster = Instantiate(Monsters[monsterIndex], MonsterCreat[i].position, Quaternion.identity);

				MonsterClone.Add(monster);
				monster.transform.SetParent(MonsterCreat[i]);
				GameObject effShow = Instantiate(MonsterEff[0], MonsterCreat[i].position, Quaternion.identity);
				effShow.transform.SetParent(monster.transform);
                // Example: the third call of a wave (_monsterDegree 3) spawns monsters with attack
                // 12 and HP 50.
                monster.GetComponent<Moveing>().SetmonsterAttack(9+_monsterDegree);
				monster.GetComponent<Moveing>().SetMonsterHP(20+(_monsterDegree * 10));
				
				Destroy(effShow,2.0f);
			}

			// A boss appears on the second-to-last call of waves 2, 10, 15 and 20. For wave 10
			// that is call 9, which gives attack 90 and HP 300 + 9 * 200 = 2100.
			if (_monsterDegree == WaveNum - 1 && (WaveNum == 2 ||  WaveNum == 10 || WaveNum == 15 || WaveNum == 20))
			{
				int bossPosIndex = UnityEngine.Random.Range(0, BossPostion.Length);
				//怪物模型的随机
				int bossIndex = UnityEngine.Random.Range(0, BossMonster.Length);
				//第十波、第十五波、第二十波是BOSS波
				GameObject boss = Instantiate(BossMonster[bossIndex], BossPostion[bossPosIndex].position, Quaternion.identity);
				GameObject effShow = Instantiate(MonsterEff[1], BossPostion[bossPosIndex].position, Quaternion.identity);
				effShow.transform.SetParent(boss.transform);
				BossHp.fillAmount = boss.GetComponent<Moveing>().MonsterHP;
				boss.GetComponent<Moveing>().SetmonsterAttack(_monsterDegree*10);
				boss.GetComponent<Moveing>().SetMonsterHP(300 + (_monsterDegree * 200));
				m_Boss = boss.GetComponent<Moveing>();
				Destroy(effShow,2.0f);
			}
			
			// Stopping after WaveNum calls means wave n spawns n regular monsters per spawn point;
			// the counter then resets for the next wave.
			if (_monsterDegree == WaveNum)

			{

				CancelInvoke("JustCreat");

				_monsterDegree = 0;

			}
		}

	}

	/// <summary>
	/// Invoked 3 seconds after Update sees the tower die. Both branches take monsters out of Idle,
	/// and only the branch where HP is still at or below 0 shows the loss screen.
	/// </summary>
	void WhichTrue()

	{
		if (HeadTowerHp <= 0)
		{
			HeadTowerHp = 0;
			for (var i = 0; i < MonsterClone.Count; i++)
			{
				MonsterClone[i].GetComponent<Moveing>().ShortMonster.SetBool("Idle", false);
			}

			_audio.PlayOneShot(_audioList[7]);

            UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(false, score);
		}
		else
		{
			for (var i = 0; i < MonsterClone.Count; i++)
			{
				MonsterClone[i].GetComponent<Moveing>().ShortMonster.SetBool("Idle", false);
			}

			_audio.PlayOneShot(_audioList[11]);
		}
	}

	IEnumerator _CloseLineShoot()
	{
		yield return new WaitForSeconds(0.5f);
		if (_lineShoot.enabled)
		{
			_lineShoot.enabled = false;
		}

	}

    //开枪
    public void Shoot()
    {
        // With no rounds left, only the empty sound plays; nothing is fired and the ammo display
        // is unchanged.
        if (Bulletnum > 0)
        {
            _audio.PlayOneShot(_audioList[0]);
            Bulletnum--;

            m_GunFireFrameAnimation.StartPlayShootFire();

            // Stopping the previous ShootLine restarts its 0.1 second hide timer for this shot.
            if (m_ShootLineCor != null)
            {
                StopCoroutine(m_ShootLineCor);
                m_ShootLineCor = null;
            }
            m_ShootLineCor = StartCoroutine(ShootLine());

            // The aim point is projected to screen space with uCamera, and the ray is then cast
            // from Camera.main through that screen point.
            Vector3 aimScreenPos = uCamera.WorldToScreenPoint(Aimpos.position);
            aimScreenPos.z = 1;

            Ray ray = Camera.main.ScreenPointToRay(aimScreenPos);

            RaycastHit hit;

            if(Physics.Raycast(ray, out hit, 100000.0f, NPCMask))
            {
                StartCoroutine(_CloseLineShoot());

                print("dasd========");
                if (hit.collider.gameObject.CompareTag("Monster"))
                {
                    print("------------------------------");
                    // Each hit deals a flat 50 damage; a first-call monster with 20 + 10 = 30 HP
                    // dies in one shot.
                    float hp = hit.collider.gameObject.GetComponent<Moveing>().MonsterHP - 50;
                    hit.collider.gameObject.GetComponent<Moveing>().SetMonsterHP(hp);
                    GameObject atkGo = Instantiate(Attacked_Eff, hit.point, Quaternion.identity);
                    Destroy(atkGo, 1);
                }

                if(hit.collider.gameObject.CompareTag("gound"))
                {

                }



            }

            UpdateAmmo();

        }
        else
        {
            _audio.PlayOneShot(_audioList[10]);
        }

    }


	void Update()
	{
		if (IsCatch == false)
		{
			return;
		}

		if (IsOver)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.A))

		{

			FireTower();

		}
		if (Input.GetKeyDown(KeyCode.S))

		{

			ElectricTower();

		}

		if (Input.GetMouseButtonDown(0))

		{
			Shoot();

		}
		// Both bars treat 1000 as full. Because fillAmount is clamped to 0..1, a boss with 2100 HP
		// shows a full bar until it drops below 1000.
		Bosshp = m_Boss != null ? m_Boss.MonsterHP : 0;
		BossHp.fillAmount = Bosshp  / 1000;
		TowerHp.fillAmount = HeadTowerHp / 1000;

        // Loss path: the death animation plays, WhichTrue runs 3 seconds later, and IsOver stops
        // all further Update work.
        if (TowerHp.fillAmount == 0 || HeadTowerHp <= 0)
        {
            HeadquartersTower.Play("death");

            Invoke("WhichTrue", 3);
            IsOver = true;
            return;

        }
        if (!IsOver)
        {
            // Consumed once per wave: clears the interlude animation flag, raises the stored stats
            // and starts the spawn cycle.
            if (Shenmegui)
            {

                WaveAnimation.SetBool("Delay", false);
                _MonsterAttack += 1;
                _MonsterHp += 10;

                if (WaveNum == 10 || WaveNum == 15 || WaveNum == 20)
                {
                    _BossAttack += 10;
                    _BossHp += 200;
                }
                CurWave.text = WaveNum.ToString();


                // The first spawn comes after 0.2 seconds, then one every 7 seconds until
                // JustCreat cancels itself.
                InvokeRepeating("JustCreat", 0.2f, 7);
                Shenmegui = false;
                WaveAdd = false;

                UISceneCommonView.m_UISceneCommonView.KilledCount_Update(WaveNum);

                print(WaveNum.ToString() + " / 20");

            }
            if (WaveAdd)
            {
                //第二十波清完才胜利
                if (WaveNum > 20)
                {
                    UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(true, score);
                    IsOver = true;
                    return;
                }
                CheckPoint.text = "第  " + Number[WaveNum] + "  波";
                // While the wave label shows, InterludeDelay counts up; after 3 seconds it sets
                // Delay on WaveAnimation and starts over.
                InterludeDelay += Time.deltaTime;
                if (InterludeDelay > 3)
                {
                    WaveAnimation.SetBool("Delay", true);
                    InterludeDelay = 0;
                }
            }

        }
        else
        {
            return;
        }
        

	}

	public GameObject ShowElectricTower;

	public GameObject ShowFireTower;

	public GameObject ShowArrowTower;

	public void ElectricTower()
	{

		// Gated by the skill cooldown: when AddHPSkill_BeginCD returns false, nothing happens.
		if (!UISceneCommonView.m_UISceneCommonView.AddHPSkill_BeginCD())
		{
			return;
		}


		// Range(0, 1000) yields 0 to 999, so the values 600 to 999 give a 40% chance of the heal.
		int num = UnityEngine.Random.Range(0, 1000);

		if (num >= 600)
		{
			ReHP();
		}


		GameObject showElectricEff = Instantiate(MonsterEff[2], ShowElectricTower.transform.position, Quaternion.identity);
		IsElectricOpen = true;
		ShowElectricTower.SetActive(true);
		Destroy(showElectricEff, 2);
		// The tower stays shown and IsElectricOpen stays true for 10 seconds.
		Invoke("CloseElectricTower", 10f);

	}

	public void CloseElectricTower()
	{
		IsElectricOpen = false;
		ShowElectricTower.SetActive(false);

	}
	public void FireTower()
	{

		if (!UISceneCommonView.m_UISceneCommonView.SwitchGunSkill_BeginCD())
		{
			return;
		}


		int num = UnityEngine.Random.Range(0, 1000);
		if (num >= 600)
		{
			ReHP();
		}


		GameObject showFireEff = Instantiate(MonsterEff[3], ShowFireTower.transform.position, Quaternion.identity);

		IsFireOpen = true;
		ShowFireTower.SetActive(true);
		Destroy(showFireEff, 2);
		Invoke("CloseFireTower", 10f);

	}



	public void CloseFireTower()
	{
		IsFireOpen = false;
		ShowFireTower.SetActive(false);

		print("121212121212121221");

	}


	public void BowTower()
	{

		GameObject showArrowEff = Instantiate(MonsterEff[3], ShowArrowTower.transform.position, Quaternion.identity);
		IsBowOpen = true;
		ShowArrowTower.SetActive(true);
		Destroy(showArrowEff, 2);
		Invoke("CloseArrowTower", 10f);

	}

	public void CloseArrowTower()
	{
		IsBowOpen = false;
		ShowArrowTower.SetActive(false);

	}

	public void ChangBullet()
	{

		// Each reload costs 500 points, applied the next time UpdateScore runs on a kill.
		recordNum++;

		_audio.PlayOneShot(_audioList[4]);
		Bulletnum = 30;
		UpdateAmmo();
	}

    public Image PauseWindow;

    public void UpdateHP()
    {
        UISceneCommonView.m_UISceneCommonView.HPBar_Update(HeadTowerHp / 1000);
    }
	void Death()
	{
        UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(false, score);
	}

    public float killNum;//击杀数量
    public float recordNum;//记录换子弹次数减去分数
    public int score;
    public void UpdateScore()
    {
        // Example: 5 kills and 2 reloads give 5 * 1000 - 2 * 500 = 4000.
        score = (int)(killNum * 1000 - recordNum * 500);
        UISceneCommonView.m_UISceneCommonView.Score_Update(score);
    }

	private void UpdateAmmo()
	{
		UISceneCommonView.m_UISceneCommonView.BulletCount_Update(Bulletnum / 30f);
	}

	public float Timer;
	public bool Gamover;
	public void ReHP()
	{
		print("===");
		try
		{
			// Chuizi shows for 5 seconds via CloseChui, and ArroundMusic repeats clip 16 every 0.5
			// seconds while it stays active.
			Chuizi.SetActive(true);
			StartCoroutine(CloseChui());
			StartCoroutine(ArroundMusic());
		}
		catch (Exception)
		{
			Chuizi.SetActive(false);
		}

		// Heals 100 HP with a cap of 1000, so 950 becomes 1000.
		HeadTowerHp += 100;

		HeadTowerHp = HeadTowerHp > 1000 ? 1000 : HeadTowerHp;

		UpdateHP();
	}
	IEnumerator CloseChui()
	{
		yield return new WaitForSeconds(5);
		try
		{
			Chuizi.SetActive(false);
		}
		catch (Exception)
		{
			Chuizi.SetActive(true);
		}
	}

	IEnumerator ArroundMusic()
	{
		while (Chuizi.activeSelf)
		{
			_audio.PlayOneShot(_audioList[16]);
			yield return new WaitForSeconds(0.5f);
		}
	}

	IEnumerator ShootLine()
	{
		// Draws the shot from the gun effect to 100 units ahead of the main camera for 0.1
		// seconds, then clears the handle so Shoot knows none is running.
		_lineShoot.enabled = true;
		_lineShoot.SetPosition(0, m_GunFireFrameAnimation.transform.position);
		_lineShoot.SetPosition(1, Camera.main.transform.position + Camera.main.transform.forward * 100);
		yield return new WaitForSeconds(0.1f);
		_lineShoot.enabled = false;
		m_ShootLineCor = null;
	}

	public int MonsterDefense;

}
