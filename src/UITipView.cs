/*
 * Shows a "+gold" label where a caught fish appears on screen and flies it to the score spot.
 * ShowGetGold places the label, and FlyTip moves it over flyTime seconds, destroys it and only
 * then calls onComplete. Awake publishes the instance through Instace.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 捕鱼得到金币的提示
/// </summary>
public class UITipView : MonoBehaviour
{
    public static UITipView Instace;

    [SerializeField]
    private GameObject goldTipPrefab;//带UILabel
    [SerializeField]
    private Camera uCamera;//NGUI摄像机
    [SerializeField]
    private Transform goldTarget;//金币飞向的位置(分数)
    [SerializeField]
    private float flyTime = 1;

    private void Awake()
    {
        Instace = this;
    }

    public void ShowGetGold(Vector3 worldPos, int gold, Action onComplete)
    {
        GameObject tip = Instantiate(goldTipPrefab, transform);
        tip.GetComponent<UILabel>().text = "+" + gold;
        //鱼的位置转到NGUI世界
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        screenPos.z = 0;
        tip.transform.position = uCamera.ScreenToWorldPoint(screenPos);
        StartCoroutine(FlyTip(tip.transform, onComplete));
    }

    IEnumerator FlyTip(Transform tip, Action onComplete)
    {
        Vector3 from = tip.position;
        for (float t = 0; t < flyTime; t += Time.deltaTime)
        {
            // The target is read every frame, so a score spot that moves is still followed. On the
            // last frame t / flyTime is just under 1, and then the label is destroyed.
            tip.position = Vector3.Lerp(from, goldTarget.position, t / flyTime);
            yield return null;
        }
        Destroy(tip.gameObject);
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
