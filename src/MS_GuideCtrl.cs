/*
 * Shows the guide panel until the next mouse or touch press, then hides it and runs the callback
 * given to StartGuide exactly once.
 */
using System;
using UnityEngine;

public class MS_GuideCtrl : MonoBehaviour
{
    public static MS_GuideCtrl Instance;

    // 引导界面
    public GameObject guidePanel;
    private Action onComplete;

    void Awake()
    {
        Instance = this;
    }

    // 显示引导，玩家点一下后关闭并回调一次
    public void StartGuide(Action onComplete)
    {
        this.onComplete = onComplete;
        guidePanel.SetActive(true);
    }

    void Update()
    {
        if (onComplete == null || !Input.GetMouseButtonDown(0))
        {
            return;
        }
        guidePanel.SetActive(false);
        // The callback is cleared before it runs, so one that calls StartGuide again keeps its new
        // callback.
        Action callback = onComplete;
        onComplete = null;
        callback();
    }
}
