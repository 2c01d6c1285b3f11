/*
 * Plays the muzzle-flash flipbook on two mesh renderers: this object's own and its first child's.
 * Each call restarts the sequence. The sequence shows both renderers, steps every texture on both
 * every 0.02 seconds, then hides them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 枪口火焰帧动画
/// </summary>
public class SYLANIX_GunFireFrameAnimation: MonoBehaviour
{
    private MeshRenderer[] m_Renders;

    [SerializeField]
    private Texture2D[] m_Textures;

    private Coroutine m_ShootFireCor;

    private void Awake()
    {
        // Needs a MeshRenderer here and a child at index 0 that has one.
        m_Renders = new MeshRenderer[2];
        m_Renders[0] = GetComponent<MeshRenderer>();
        m_Renders[1] = transform.GetChild(0).GetComponent<MeshRenderer>();
    }

    public void StartPlayShootFire()
    {
        // Stopping the running flash first makes rapid shots restart from the first frame rather
        // than overlap.
        if(m_ShootFireCor != null)
        {
            StopCoroutine(m_ShootFireCor);
            m_ShootFireCor = null;
        }
        m_ShootFireCor = StartCoroutine(ShootFire());
    }

    private IEnumerator ShootFire()
    {
        for (int i = 0; i < m_Renders.Length; i++)
        {
            m_Renders[i].enabled = true;
        }

        for (int i = 0; i < m_Textures.Length; i++)
        {
            for (int j = 0; j < m_Renders.Length; j++)
            {
                m_Renders[j].material.mainTexture = m_Textures[i];
            }
            // With five textures, a full flash lasts about 0.1 seconds.
            yield return new WaitForSeconds(0.02f);
        }

        for (int i = 0; i < m_Renders.Length; i++)
        {
            m_Renders[i].enabled = false;
        }

        m_ShootFireCor = null;
    }
}
