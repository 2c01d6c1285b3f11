/*
 * Attack zone: anything tagged "target" that enters it hurts the player, using demage and hitID.
 */
using UnityEngine;

public class SYLANIX_Hitpoint : MonoBehaviour
{
    [HideInInspector]
    public int demage = 10;

    public int hitID = 2;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("target"))
        {
            SYLANIX_PlayerCtrl.Instance.Hitby(demage, hitID);
        }
    }
}
