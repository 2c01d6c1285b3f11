/*
 * Shows a text tip for showTime seconds; each Show cancels the pending Hide, so a new tip gets its
 * full time.
 */
using UnityEngine;

public class MS_TipView : MonoBehaviour
{
    public static MS_TipView Instance;

    public GameObject tipPanel;
    public UILabel tipLabel;
    // 提示显示时长（秒）
    public float showTime = 2f;

    void Awake()
    {
        Instance = this;
    }

    public void Show(string tip)
    {
        tipLabel.text = tip;
        tipPanel.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", showTime);
    }

    void Hide()
    {
        tipPanel.SetActive(false);
    }
}
