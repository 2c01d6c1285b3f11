/*
 * A straight-flying bullet. It stays still until Init supplies an attack, then moves forward at
 * 180 units per second. It is destroyed 0.3 s after Init, or when it hits an npc-tagged collider,
 * which it damages before passing the NpcCtrl to the optional callback.
 */
using System;
using UnityEngine;

public class TK_BulletCtrl : MonoBehaviour
{
    [SerializeField]
    private GameObject hitEffect;

    /// <summary>
    /// -1 marks a bullet not yet initialised, and Update skips movement while it holds.
    /// </summary>
    private int attack = -1;
    private System.Action<NpcCtrl> onHitNPC;

    private void Update()
    {
        if (attack == -1)
        {
            return;
        }
        transform.Translate(Vector3.forward * 180 * Time.deltaTime);
    }

    private void OnCollisionEnter(Collision other)
    {
        //击中怪物
        if (other.gameObject.CompareTag("npc"))
        {
            Instantiate(hitEffect, other.contacts[0].point, Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)));
            var npc = other.gameObject.GetComponent<NpcCtrl>();
            npc.Hurt(attack);

            if (onHitNPC != null)
            {
                onHitNPC(npc);
            }
            Destroy(gameObject);
        }
    }

    public void Init(int attack, Action<NpcCtrl> onHitNPC)
    {
        this.attack = attack;
        this.onHitNPC = onHitNPC;
        Destroy(gameObject, 0.3f);
    }
}
