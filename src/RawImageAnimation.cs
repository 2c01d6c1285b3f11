/*
 * Plays the shield as a looping frame animation on a RawImage, showing each texture for m_Interval
 * seconds. Play restarts from the first frame and shows the image; Stop ends the loop and hides
 * it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RawImage帧动画(护盾)
/// </summary>
public class RawImageAnimation : MonoBehaviour
{
    [SerializeField]
    private Texture[] m_Textures;
    [SerializeField]
    private float m_Interval = 0.05f;

    private RawImage m_RawImage;
    private Coroutine m_PlayCor;

    private void Awake()
    {
        m_RawImage = GetComponent<RawImage>();
    }

    public void Play()
    {
        // Stopping first ensures only one loop runs, even when Play is called again mid-animation.
        Stop();
        m_RawImage.enabled = true;
        m_PlayCor = StartCoroutine(PlayCor());
    }

    public void Stop()
    {
        if (m_PlayCor != null)
        {
            StopCoroutine(m_PlayCor);
            m_PlayCor = null;
        }
        m_RawImage.enabled = false;
    }

    private IEnumerator PlayCor()
    {
        //循环播放
        for (int i = 0; ; i = (i + 1) % m_Textures.Length)
        {
            m_RawImage.texture = m_Textures[i];
            yield return new WaitForSeconds(m_Interval);
        }
    }
}
