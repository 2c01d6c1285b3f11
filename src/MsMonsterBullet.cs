using UnityEngine;

public class MsMonsterBullet : MonoBehaviour {

    public int demage =10;
	// Use this for initialization
	void Start () {
        // A missed shot is gone after two seconds, 300 units on.
        Destroy(gameObject, 2);
	}
	
	// Update is called once per frame
	void Update () {
        // Flies 150 units per second along the facing given by LookAt at spawn.
        transform.Translate(Vector3.forward * 150 * Time.deltaTime);
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("target"))
        {
            // hitID 0 selects the crack overlay on the player.
            MsManager.msManager.Hitby(demage,0);
            Destroy(gameObject);
        }
    }
}
