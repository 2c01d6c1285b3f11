/*
 * Drives a projectile that, unless its id is 4, flies toward Target each frame. On trigger contact
 * it applies damage chosen by id: ids 1, 3 and 4 lower a monster's Moveing HP, and id 2 lowers the
 * headquarters tower HP held by DefensiveTowerGameManager.us. Moveing.LongAttack spawns these
 * bullets with Target set to the manager's _ExitPos.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float speed;


    public Transform Target;

    public float Aggressivity;

    public float AddMonsterAggressivity;

    public int id;

    public GameObject FireSputtering;

    public Material Shuijing;


    public void SetTarget(Transform _target)
    {
        this.Target = _target;
    }

    public void SetAggressivity(float _aggressivity)
    {
        AddMonsterAggressivity = _aggressivity;
    }

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
        // Id 4 bullets are not steered here and only act on contact.
        if (id != 4)
        {
            try
            {
                // Facing the target first makes the local-forward Translate move straight at it,
                // and scaling by deltaTime makes speed a rate in units per second.
                transform.LookAt(Target.position);
                transform.Translate(Vector3.forward * speed * Time.deltaTime);
            }
            catch (System.Exception)
            {
                // Reading Target.position throws once the target is null or destroyed, so the
                // orphaned bullet removes itself.
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag =="Monster"&&id==1)
        {
            

            // Damage goes to Target's Moveing, not to the collider that was hit; Moveing.Update
            // handles death once HP is at or below 0.
            float hp = Target.GetComponent<Moveing>().MonsterHP - Aggressivity;
            Target.GetComponent<Moveing>().SetMonsterHP( hp);
            Destroy(gameObject);

        }
        if (other.gameObject.tag == "Monster" && id == 3)
        {
            GameObject fireEffect = Instantiate(FireSputtering, other.gameObject.transform.position, Quaternion.identity);
            float hp = Target.GetComponent<Moveing>().MonsterHP - Aggressivity;
            Target.GetComponent<Moveing>().SetMonsterHP(hp);
            Destroy(fireEffect, 1.5f);
            Destroy(gameObject, 1.6f);

        }
            if (other.gameObject.tag == "Player" && id == 2)
        {
            ReciveBluetooth.Instance.Hit();
            DefensiveTowerGameManager.us._audio.PlayOneShot(DefensiveTowerGameManager.us._audioList[12]);
            // Example: bullet Aggressivity 10 with manager Aggressivity 22 gives 10 * 10 * 22 / 22
            // = 100 HP lost.
            DefensiveTowerGameManager.us.HeadTowerHp = DefensiveTowerGameManager.us.HeadTowerHp - 10 * Aggressivity * DefensiveTowerGameManager.us.Aggressivity / 22;
            DefensiveTowerGameManager.us.UpdateHP();
            print(DefensiveTowerGameManager.us.HeadTowerHp);

            Destroy(gameObject);
        }
        if (other.gameObject.tag == "Monster" && id == 4)
        {

            print("-----------------");
            float hp = other.gameObject.GetComponent<Moveing>().MonsterHP - Aggressivity;
            other.gameObject.GetComponent<Moveing>().SetMonsterHP( hp);
            Destroy(gameObject);

        }
    }

    void Rest_Color() {
        Shuijing.color = new Color(1, 1, 1, 1);
    }
}
