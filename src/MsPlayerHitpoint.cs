using UnityEngine;

public class MsPlayerHitpoint : MonoBehaviour {

    public int demage = 10;
    // Use this for initialization
    void Start()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void OnTriggerEnter(Collider other)
    {
        // Colliders tagged npc must carry MsMonster, or Hitby is called on null and throws.
        if (other.CompareTag("npc"))
        {
            MsMonster _monster = other.GetComponent<MsMonster>();
            _monster.Hitby(demage);
        }
    }

}
