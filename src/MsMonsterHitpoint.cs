/*
 * Passes a trigger contact with a "target"-tagged collider to MsManager.Hitby, along with this
 * damage and hitID.
 */
using UnityEngine;

public class MsMonsterHitpoint : MonoBehaviour {
    public int demage = 10;
    public int hitID =2;
	// Use this for initialization
	void Start () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("target"))
        {
            MsManager.msManager.Hitby(demage,hitID);
        }
    }
}
