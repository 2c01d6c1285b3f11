/*
 * Replays an optional particle effect; Random.Range(0, 100) above 80 (19 of 100 values) first
 * damages the player by 20 through the static instance.
 */
using UnityEngine;

public class ShootAnimation : MonoBehaviour {
	public ParticleSystem effect;
	// Use this for initialization
	void Start () {
	
	}

	public void Show()
	{
        int n = Random.Range(0, 100);
        if (n > 80)
        {
             PlayerController.m_PlayerController.Hitby(20);
        }
		if(effect == null)
		{
			return;
		}
		effect.Stop();
		effect.Play();
	}

	public void Close()
	{
		if(effect == null)
		{
			return;
		}
		effect.Stop();
	}
}
