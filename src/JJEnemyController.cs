/*
 * Runs one enemy soldier: it turns to face the player's camera on the horizontal plane and
 * triggers the shoot animation every attackInterval seconds. GetShot counts as a kill and reports
 * it to the player before destroying the soldier, while GetShot1 removes the soldier without
 * reporting it.
 */
using UnityEngine;

//敌方士兵
public class JJEnemyController : MonoBehaviour
{
    public int blood = 100;
    public PlayerController player;
    //所站的点
    public GameObject pos;
    //射击间隔
    public float attackInterval = 3f;

    private Animator animator;
    private float nextAttackTime;
    private bool isDeath;

    void Start ()
    {
        animator = GetComponent<Animator>();
        // The first shot comes after a random 1 to attackInterval seconds, which staggers soldiers
        // that start together.
        nextAttackTime = Time.time + Random.Range(1f, attackInterval);
    }

    void Update ()
    {
        if (isDeath || player == null)
            return;
        //面向玩家
        Vector3 p = player.mainCamera.transform.position;
        transform.LookAt(new Vector3(p.x, transform.position.y, p.z));
        if (Time.time > nextAttackTime)
        {
            animator.SetTrigger("shoot");
            nextAttackTime = Time.time + attackInterval;
        }
    }

    //被击中
    public void GetShot(int damage)
    {
        // Destroy only takes effect at the end of the frame, so this flag keeps a second hit in
        // the same frame from reporting the kill twice.
        if (isDeath)
            return;
        blood -= damage;
        if (blood <= 0)
        {
            isDeath = true;
            player.EnemyWillDestory(gameObject);
            Destroy(gameObject);
        }
    }

    //换点时移除，不算击杀
    public void GetShot1()
    {
        isDeath = true;
        Destroy(gameObject);
    }
}
