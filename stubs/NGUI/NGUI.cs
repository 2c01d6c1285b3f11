// Stand-in for NGUI: the widgets and tweens the scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
}

public class UISprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UIRoot : MonoBehaviour { }

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    /// <summary>
    /// Holds plain Actions, where NGUI's UITweener lists EventDelegates. They run once the tween
    /// reaches its end and switches itself off.
    /// </summary>
    public List<Action> onFinished = new List<Action>();
    float elapsed;

    public void ResetToBeginning()
    {
        elapsed = 0f;
        Sample(0f);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float f = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        Sample(f);
        if (f < 1f) return;
        enabled = false;
        foreach (Action a in onFinished.ToArray()) a();
    }

    protected abstract void Sample(float f);
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    protected override void Sample(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.alpha = Mathf.Lerp(from, to, f);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void Sample(float f)
    {
        transform.localPosition = Vector3.Lerp(from, to, f);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void Sample(float f)
    {
        transform.localScale = Vector3.Lerp(from, to, f);
    }
}
