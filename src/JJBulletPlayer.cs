/*
 * Flies a bullet at speed toward the point given to Init; on arrival it damages the first
 * NPC-tagged collider within 0.1 by PlayerController's demage and destroys itself.
 */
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
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        // The exact comparison works because MoveTowards returns the target itself once it is
        // within one step.
        if (transform.position != target)
            return;
        //到达目标点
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
