/*
 * In Awake, sets the loop flag from LoopControler on every particle system below each child,
 * inactive ones included. Systems on this object itself are left unchanged.
 */
using UnityEngine;

public class Switch_ParticleLoop_OnOff :  MonoBehaviour
{
    public bool LoopControler = true;

    void Awake()
    {
        loopEffectControl(LoopControler);
    }

    private void loopEffectControl(bool setLoop)
    {
        foreach (Transform child in  transform)
        {
            ParticleSystem[] pSys = child.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem p in pSys)
            {
                p.loop = setLoop;
            }
        }
    }
}
