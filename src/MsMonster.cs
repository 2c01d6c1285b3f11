/*
 * Drives one monster: walks a NavMeshAgent toward the object named "mine", faces it and triggers
 * attacks inside attackDistance, and takes damage from the player. Death removes it from the
 * radar, reports the kill to MsCreatMonster once, and destroys it 2 s later. The public attack
 * methods arm the child MsMonsterHitpoint collider, spawn an aimed MsMonsterBullet, or run the
 * fire particles.
 */
using UnityEngine;
using System.Collections;

public class MsMonster : MonoBehaviour
{
    public enum MONSTER_TYPE
    {
        near,
        far
    }
    public MONSTER_TYPE monsterType;
    public int myDemage;
    public int curHP;
    public float attackTimeInterval = 1;
    public float attackDistance = 50;
    public MsMonsterBullet msBullet;
    Transform myTarget;
    Animator anim;
    float attackTimer;
    float deathTimer;
    MsMonsterHitpoint myHitpoint;
    public Transform shootPos;
    bool isDeath = false;
    public ParticleSystem fire;
    public int audioID_attack;
    public int audioID_die;

    UnityEngine.AI.NavMeshAgent navMeshAgent;

    void Awake()
    {
        navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
    }
    // Use this for initialization
    void Start()
    {
        myHitpoint = GetComponentInChildren<MsMonsterHitpoint>();
        anim = GetComponent<Animator>();
        // The target is looked up by name once, so an object named "mine" must exist when the
        // monster spawns.
        myTarget = GameObject.Find("mine").transform;
        navMeshAgent.SetDestination(myTarget.position);
        UISceneCommonView.m_UISceneCommonView.Radar_AddEnemy(transform);
    }
	
	// Update is called once per frame
	void Update ()
    {
        // While dead, the agent stays off and the object is destroyed once deathTimer passes 2 s.
        if (isDeath)
        {
            navMeshAgent.enabled = false;
            deathTimer += Time.deltaTime;
            if (deathTimer>2)
            {
                Destroy(gameObject);
            }
            return;
        }
        if (Vector3.Distance(transform.position, myTarget.position) < attackDistance)
        {
            // Keeps the target's x and z with this monster's own height, so it turns only around
            // the vertical axis.
            Vector3 targetPos = new Vector3(myTarget.position.x, transform.position.y, myTarget.position.z);
            iTween.LookUpdate(gameObject, targetPos, 5);
            anim.SetBool("isWalk", false);
            // The agent is off while attacking, which stops it from pushing into the player. The
            // else branch turns it back on once out of range.
            navMeshAgent.enabled = false;
            attackTimer += Time.deltaTime;
            if (attackTimer > attackTimeInterval)
            {

                anim.SetTrigger("isAttack");
 
                attackTimer = 0;
            }
        }
        else
        {
            if(!navMeshAgent.enabled){
                navMeshAgent.enabled = true;
            }
            // While the base layer is in a state named Attack, the monster neither walks nor
            // re-paths, so a swing finishes before the chase resumes.
            if ( !anim.GetCurrentAnimatorStateInfo(0).IsName( "Attack" ) )
            {
                anim.SetBool( "isWalk", true );
                navMeshAgent.SetDestination(myTarget.position);
            }
        }
    }
    public void Hitby( int _demage )
    {
        // Later hits on a dead monster only turn its colliders off again. They never count a
        // second kill.
        if (isDeath)
        {
            GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
            GetComponent<BoxCollider>().enabled = false;
            return;
        }
        AudioPlayController.audioManager.PlayAudio(17);
        curHP -= _demage;
        // Example: 150 HP falls to two big-gun hits of 100 or eight small-gun hits of 20.
        if(curHP<=0)
        {
            UISceneCommonView.m_UISceneCommonView.Radar_RemoveEnemy(transform);
            if (fire != null)
            {
                fire.Stop();
            }
            AudioPlayController.audioManager.PlayAudio(audioID_die);
            GetComponent<BoxCollider>().enabled = false;
            GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
            // Reports the kill before isDeath is set. The early return above keeps it to one
            // report per monster.
            MsCreatMonster.msCreatMonster.CheckGameOver();
            isDeath = true;
            anim.SetTrigger("isDie");
        }
    }

    public void BeFire()
    {
        // A new hit restarts the 2 s burn, with the effect hidden before it is shown again.
        if (beFireCoroutine != null)
        {
            hitMonsterFireEffcet.SetActive(false);
            StopCoroutine(beFireCoroutine);
            beFireCoroutine = null;
        }
        beFireCoroutine = StartCoroutine(BeFireCor());
    }

    private Coroutine beFireCoroutine;
    [SerializeField]
    private GameObject hitMonsterFireEffcet = null;

    private IEnumerator BeFireCor()
    {
        hitMonsterFireEffcet.SetActive(true);
        yield return new WaitForSeconds(2);
        hitMonsterFireEffcet.SetActive(false);
        beFireCoroutine = null;
    }

    public void Death()
    {
    }

    public void NearAttack()
    {
        AudioPlayController.audioManager.PlayAudio(audioID_attack);
        myHitpoint.demage = myDemage;
        myHitpoint.GetComponent<BoxCollider>().enabled = true;
    }
    public void NearAttack_reset()
    {
        myHitpoint.GetComponent<BoxCollider>().enabled = false;
    }

    public void FarAttack()
    {
        MsMonsterBullet bullet=Instantiate(msBullet, shootPos.position, Quaternion.identity);
        // Aims at where the target stands at the moment of firing. The bullet then flies straight.
        bullet.transform.LookAt(myTarget.position);
        bullet.demage = myDemage;
    }

    public void FireAttack()
    {
        myHitpoint.demage = myDemage;
        myHitpoint.GetComponent<BoxCollider>().enabled = true;
        // Stop then Play restarts the particles from the beginning each time.
        fire.Stop();
        fire.Play();
    }
    public void FireAttack1()
    {
        myHitpoint.GetComponent<BoxCollider>().enabled = false;
        fire.Stop();
    }
}
