/*
 * Sets the manager's Shenmegui flag, which its Update consumes to start a wave.
 */
using UnityEngine;
using Vuforia;

public class ListenerAnimator : MonoBehaviour
{
	public void JustCreatMonster()
	{

		DefensiveTowerGameManager.us.Shenmegui = true;
	}
}
