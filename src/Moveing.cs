/*
 * Controls one enemy. Once the manager's IsCatch is set, it walks a NavMeshAgent toward the
 * manager's _ExitPos every frame. When it enters a tower trigger matching its id, it stops and
 * fires an Attack animation trigger on a 3 or 4 second timer. The first frame MonsterHP is at or
 * below 0, it reports the kill to DefensiveTowerGameManager.us, leaves MonsterClone, may advance
 * the wave and plays Die. LongAttack, DieDown and Fs1Attack are public entry points that fire
 * bullets, drop and destroy the body, and damage the tower.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class Moveing : MonoBehaviour
{

	public UnityEngine.AI.NavMeshAgent _MonsterPos;

	/// <summary>
	/// Selects the stop tag and attack timer in OnTriggerEnter and Update; id 4 is excluded from
	/// the wave-clear check.
	/// </summary>
	public int id;

	public float MonsterHP;

	public GameObject AttackPrefab;

	public Animator ShortMonster;
	public float _monsterAttack;
	public int _monsterDefence;

	public Transform AttakPos;

	float Timer = 0;

    

	//攻击的设置
	//近战
	public Transform Attacked;
	bool ShortAttack = false;

	//保存需要攻击的地方
	Transform target;
	//攻击

	bool RemoteAttack = false;//远程

	bool ShortAttack1 = false;//近战

	bool BigBossAttack = false;


	float ShortTimer = 0;

	float ShortTimer1 = 0;

	float BigBossTimer = 0;

	Rigidbody rigi;

    /// <summary>
    /// Set on the first frame HP is at or below 0 so the death bookkeeping runs only once;
    /// afterwards Update returns early.
    /// </summary>
    bool isDeath;//死亡状态
                 /// <summary>
                 /// 设置生命值
                 /// </summary>
    public void SetMonsterHP(float monsterHp)
    {
        MonsterHP = monsterHp;
    }

    public GameObject FireArrow;

	public Material Shuijing;

	public void SetmonsterAttack(float _monsterAttack)
	{
		this._monsterAttack = _monsterAttack;
	}

	public void SetMonsterPos(Transform target)
	{
		this.target = target;
	}

	// Use this for initialization
	void Start()
	{
		ShortMonster = GetComponent<Animator>();

		rigi = gameObject.GetComponent<Rigidbody>();

		_MonsterPos = GetComponent<UnityEngine.AI.NavMeshAgent>();
		print(DefensiveTowerGameManager.us._ExitPos.position);
	}

	// Update is called once per frame
	void Update()
	{
		if (!DefensiveTowerGameManager.us.IsCatch)
		{
			return;
		}

		// The destination is refreshed every frame while the agent is enabled; arrival or death
		// disables it.
		if (_MonsterPos.enabled)
		{
			_MonsterPos.SetDestination(DefensiveTowerGameManager.us._ExitPos.position);
		}

		if (MonsterHP <= 0 && !isDeath)
		{
			MonsterHP = 0;
			DefensiveTowerGameManager.us.RemoveTargetFormTaList(gameObject);
			DefensiveTowerGameManager.us.MonsterClone.Remove(gameObject);

			if (id != 4 && DefensiveTowerGameManager.us.MonsterClone.Count <= 0) //Boss 不在 MonsterClone 中，死了不算清完一波
			{
				DefensiveTowerGameManager.us.WaveNum++;
				DefensiveTowerGameManager.us.WaveAdd = true;
			}

			ShortMonster.SetTrigger("Die");

			DefensiveTowerGameManager.us._audio.PlayOneShot(DefensiveTowerGameManager.us._audioList[15]);
			isDeath= true;
			_MonsterPos.enabled = false;
			return;
		}
		
		if (isDeath)
		{
			return;
		}

		//攻击模式

		if (RemoteAttack)

		{

			// Overshoot is dropped on reset, so attacks come slightly more than 4 seconds apart.
			Timer += Time.deltaTime;

			if (Timer > 4)
			{
				DefensiveTowerGameManager.us._audio.PlayOneShot(DefensiveTowerGameManager.us._audioList[13]);
				ShortMonster.SetTrigger("Attack");
				Timer = 0;
			}

		}
		if (ShortAttack)
		{
			ShortTimer += Time.deltaTime;

			if (ShortTimer > 3)
			{
				DefensiveTowerGameManager.us._audio.PlayOneShot(DefensiveTowerGameManager.us._audioList[13]);
				ShortMonster.SetTrigger("Attack");
				ShortTimer = 0;

			}
		}


		if (ShortAttack1)
		{
			ShortTimer1 += Time.deltaTime;
			if (ShortTimer1 > 3)
			{
				DefensiveTowerGameManager.us._audio.PlayOneShot(DefensiveTowerGameManager.us._audioList[13]);
				ShortMonster.SetTrigger("Attack");
				ShortTimer1 = 0;

			}
		}
		if (BigBossAttack)

		{
			BigBossTimer += Time.deltaTime;
			if (BigBossTimer > 4)
			{
				DefensiveTowerGameManager.us._audio.PlayOneShot(DefensiveTowerGameManager.us._audioList[13]);
				ShortMonster.SetTrigger("Attack");
				BigBossTimer = 0;

			}
		}
	}

	/// <summary>
	/// True while layer 0 is in the named state and has not finished its first pass (normalizedTime
	/// below 1).
	/// </summary>
	bool isPlaying(Animator anim, string stateName)
	{
		if (anim.GetCurrentAnimatorStateInfo(0).IsName(stateName) &&
				anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			return true;
		else
			return false;
	}
	void OnTriggerEnter(Collider other)
	{
		switch (id)
		{
			case 1:

				
				if (other.gameObject.tag == "HeadquartersTower")
				{
					// Stops pathing, adds a NavMeshObstacle so other agents route around it, and
					// faces _ExitPos at its own height so it turns without tilting. Ids 1 and 4
					// stop at HeadquartersTower, ids 2 and 3 at InHeadTower.
					_MonsterPos.enabled = false;
					gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
					Vector3 lookPos = new Vector3(DefensiveTowerGameManager.us._ExitPos.position.x, transform.position.y, DefensiveTowerGameManager.us._ExitPos.position.z);
					gameObject.transform.LookAt(lookPos);
					ShortMonster.SetBool("Idle", true);
					RemoteAttack = true;
				}
				break;
			case 2:

				if (other.gameObject.tag == "InHeadTower")
				{
					_MonsterPos.enabled = false;
					gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
					Vector3 lookPos = new Vector3(DefensiveTowerGameManager.us._ExitPos.position.x, transform.position.y, DefensiveTowerGameManager.us._ExitPos.position.z);
					gameObject.transform.LookAt(lookPos);
					ShortMonster.SetBool("Idle", true);
					ShortAttack = true;
				}
				break;
			case 3:
				if (other.gameObject.tag == "InHeadTower")
				{
					_MonsterPos.enabled = false;
					gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
					Vector3 lookPos = new Vector3(DefensiveTowerGameManager.us._ExitPos.position.x, transform.position.y, DefensiveTowerGameManager.us._ExitPos.position.z);
					gameObject.transform.LookAt(lookPos);
					ShortMonster.SetBool("Idle", true);
					ShortAttack1 = true;
				}
				break;
			case 4:
				if (other.gameObject.tag == "HeadquartersTower")
				{

					_MonsterPos.enabled = false;
					gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
					Vector3 lookPos = new Vector3(DefensiveTowerGameManager.us._ExitPos.position.x, transform.position.y, DefensiveTowerGameManager.us._ExitPos.position.z);
					gameObject.transform.LookAt(lookPos);
					ShortMonster.SetBool("Idle", true);
					BigBossAttack = true;
				}
				break;
        }
        // Any id takes a flat 50 damage from a FireArrow contact.
        if (other.gameObject.tag == "FireArrow")
        {
            MonsterHP = MonsterHP - 50;
        }
	}


	public GameObject effAim;

	public void LongAttack()
	{
		// The bullet and the marker effect are both parented to _ExitPos, and the bullet's Target
		// is _ExitPos.
		GameObject bullet = Instantiate(AttackPrefab, AttakPos.position, AttakPos.rotation);
		bullet.GetComponent<Bullet>().SetTarget(DefensiveTowerGameManager.us._ExitPos);

		GameObject effShow = Instantiate(effAim, DefensiveTowerGameManager.us._ExitPos.position, Quaternion.identity);
		effShow.transform.SetParent(DefensiveTowerGameManager.us._ExitPos);
		bullet.transform.SetParent(DefensiveTowerGameManager.us._ExitPos);
		print("sdasdsa");
		Destroy(effShow,2.0f);

	}
	public void DieDown() 
	{
		// Setting every constraint flag except FreezePositionY leaves only vertical movement free,
		// so the body can sink or fall before it is destroyed 3 seconds later.
		rigi.constraints = ~RigidbodyConstraints.FreezePositionY;

		DefensiveTowerGameManager.us._audio.PlayOneShot(DefensiveTowerGameManager.us._audioList[1]);

		Destroy(gameObject, 3);
	}

	public void Fs1Attack()
	{
		//防御等级表计算
		//关卡塔等级表
		DefensiveTowerGameManager.us.HeadTowerHp = DefensiveTowerGameManager.us.HeadTowerHp - 10 * _monsterAttack * DefensiveTowerGameManager.us.Aggressivity / 22;
		DefensiveTowerGameManager.us.UpdateHP();
		DefensiveTowerGameManager.us._audio.PlayOneShot(DefensiveTowerGameManager.us._audioList[12]);
        ReciveBluetooth.Instance.Hit();


        // Tints the shared material red with zero alpha; Rest_Color restores opaque white one
        // second later.
        Shuijing.color = new Color(1, 0, 0, 0);
        Invoke("Rest_Color", 1);
    }

    void Rest_Color()
    {
        Shuijing.color = new Color(1, 1, 1, 1);
    }

	public void CloseEyes()
	{

	}
}
