using UnityEngine;

//大枪子弹
public class JJBulletPlayer : MonoBehaviour
{
    public float speed = 150f;
    private Vector3 target;
    private bool isFly;

    public void Init(Vector3 point)
    {
        target = point;
        isFly = true;
    }

    void Update ()
    {
        if (!isFly)
            return;
        Vector3 d = target - transform.position;
        float step = speed * Time.deltaTime;
        if (d.magnitude > step)
        {
            transform.position += d.normalized * step;
            return;
        }
        //到达目标点
        transform.position = target;
        isFly = false;
        foreach (Collider col in Physics.OverlapSphere(target, 0.1f))
        {
            if (col.CompareTag("NPC"))
            {
                col.GetComponentInParent<JJEnemyController>().GetShot(PlayerController.m_PlayerController.demage);
                break;
            }
        }
        Destroy(gameObject);
    }
}
