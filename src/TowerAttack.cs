/*
 * Collects Monster-tagged objects that enter its trigger while their HP is above zero. Every
 * Interval seconds it fires BulletPrefab from FirePos at the first one. Destroyed targets are
 * pruned each frame, and RemoveTarget drops one on request.
 */
using System.Collections.Generic;
using UnityEngine;

//防御塔：范围内的怪物按间隔发射子弹
public class TowerAttack : MonoBehaviour
{
    public GameObject BulletPrefab;

    //子弹发射点
    public Transform FirePos;

    public float Interval = 1;

    List<GameObject> targets = new List<GameObject>();

    float timer = 0;

    void Update()
    {
        targets.RemoveAll(t => t == null);
        timer += Time.deltaTime;
        // The timer keeps counting while there is no target, so the first shot fires as soon as
        // one arrives.
        if (timer < Interval || targets.Count == 0)
        {
            return;
        }
        timer = 0;
        GameObject go = Instantiate(BulletPrefab, FirePos.position, FirePos.rotation);
        Bullet bullet = go.GetComponent<Bullet>();
        // Targets are served in arrival order; the oldest one still alive is always shot first.
        bullet.SetTarget(targets[0].transform);
    }

    //怪物进入范围
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Monster" && !targets.Contains(other.gameObject) && other.GetComponent<Moveing>().MonsterHP > 0)
        {
            targets.Add(other.gameObject);
        }
    }

    public void RemoveTarget(GameObject obj)
    {
        targets.Remove(obj);
    }
}
