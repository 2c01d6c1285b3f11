/*
 * Restarts the scale and alpha tweens from their beginning together, so each hit plays the full
 * wave.
 */
using UnityEngine;

/// <summary>
/// 护盾被击中时的水波
/// </summary>
public class TK_WavesView : MonoBehaviour
{
    private TweenScale m_Scale;
    private TweenAlpha m_Alpha;

    private void Awake()
    {
        m_Scale = GetComponent<TweenScale>();
        m_Alpha = GetComponent<TweenAlpha>();
    }

    public void Show()
    {
        m_Scale.ResetToBeginning();
        m_Scale.enabled = true;
        m_Alpha.ResetToBeginning();
        m_Alpha.enabled = true;
    }
}
