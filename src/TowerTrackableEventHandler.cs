/*
 * Starts the tower game when the image target is found: the TRACKED status sets IsCatch on the
 * game manager. Later status changes are ignored.
 */
using UnityEngine;
using Vuforia;

//识别图找到后开始塔防游戏
public class TowerTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    void Awake()
    {
        GetComponent<TrackableBehaviour>().RegisterTrackableEventHandler(this);
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        if (newStatus == TrackableBehaviour.Status.TRACKED)
        {
            DefensiveTowerGameManager.us.IsCatch = true;
        }
    }
}
