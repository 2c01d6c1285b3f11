/*
 * Makes an explosive object: Explode spawns the explosion, plays sound 12, deals 1000 damage to
 * the MsMonster parent of each npc-tagged collider within radius, then destroys itself.
 */
using UnityEngine;

public class MS_Bucket : MonoBehaviour
{
    [SerializeField]
    private GameObject explodePrefab;

    [SerializeField]
    private float radius = 2;

    public void Explode()
    {
        GameObject.Instantiate(explodePrefab, transform.position, Quaternion.identity);
        AudioPlayController.audioManager.PlayAudio(12);

        Collider[] cols = Physics.OverlapSphere(transform.position, radius);
        foreach (Collider col in cols)
        {
            if (col.CompareTag("npc"))
            {
                col.GetComponentInParent<MsMonster>().Hitby(1000);
            }
        }

        Destroy(gameObject);
    }
}
