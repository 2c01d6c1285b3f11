/*
 * A homing bullet: each frame it turns toward its target, if any, and moves forward at speed 60.
 * Init sets the target, damage and callback and schedules destruction after 5 s. On hitting an
 * npc-tagged collider it spawns the effect, damages the NPC, calls the callback and destroys
 * itself.
 */
using System;
using UnityEngine;

public class TK_FollowBulletCtrl : MonoBehaviour
{
    [SerializeField]
    private GameObject hitEffect;

    private float speed = 60;
    private float lifeTime = 5;
    private Transform target;
    private int attack;
    private Action<NpcCtrl> onHitNPC;

    private void Update()
    {
        // Unity's null check is also true for a destroyed target, so the bullet keeps its last
        // heading once the target is gone.
        if(target != null)
        {
            transform.LookAt(target.position);
        }
        transform.Translate(Vector3.forward * speed * Time.deltaTime);
    }

    private void OnCollisionEnter(Collision other)
    {
        //击中怪物
        if (other.gameObject.CompareTag("npc"))
        {
            var npc = other.gameObject.GetComponent<NpcCtrl>();
            Instantiate(hitEffect, other.contacts[0].point, Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)));

            npc.Hurt(attack);

            if (onHitNPC != null && npc != null)
            {
                onHitNPC(npc);
            }
            Destroy(gameObject);
        }
    }

    public void Init(Transform target, int attack, Action<NpcCtrl> onHitNPC = null)
    {
        this.onHitNPC = onHitNPC;
        this.target = target;
        this.attack = attack;
        Destroy(gameObject, lifeTime);
    }
}
