// Stands in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha) and its RealTime clock.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Time that ignores Time.timeScale: the length of one player frame.</summary>
public static class RealTime
{
    public static float deltaTime
    {
        get { return EngineHost.FrameTime; }
    }
}

/// <summary>
/// Goes from `from` (factor 0) to `to` (factor 1) over duration seconds of unscaled frame time while enabled,
/// once, in a loop or back and forth; a tween played once disables itself at its end and runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float factor;
    private float direction = 1f;

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(this.onFinished, del);
    }

    public void PlayForward()
    {
        this.Play(true);
    }

    public void PlayReverse()
    {
        this.Play(false);
    }

    public void Play(bool forward)
    {
        this.direction = forward ? 1f : -1f;
        this.enabled = true;
        this.Update();
    }

    /// <summary>Back to the start of the current direction, applied at once.</summary>
    public void ResetToBeginning()
    {
        this.factor = this.direction < 0f ? 1f : 0f;
        this.OnUpdate(this.factor);
    }

    protected abstract void OnUpdate(float factor);

    protected void Update()
    {
        this.factor += (this.duration > 0f ? RealTime.deltaTime / this.duration : 1000f) * this.direction;
        if (this.style == Style.Loop && (this.factor > 1f || this.factor < 0f))
        {
            this.factor -= Mathf.Floor(this.factor);
        }
        else if (this.style == Style.PingPong && (this.factor > 1f || this.factor < 0f))
        {
            this.factor = this.factor > 1f ? 2f - this.factor : -this.factor;
            this.factor -= Mathf.Floor(this.factor);
            this.direction = -this.direction;
        }

        if (this.style == Style.Once && (this.duration <= 0f || this.factor > 1f || this.factor < 0f))
        {
            this.factor = Mathf.Clamp(this.factor, 0f, 1f);
            this.OnUpdate(this.factor);
            this.enabled = false;
            EventDelegate.Execute(this.onFinished);
        }
        else
        {
            this.OnUpdate(this.factor);
        }
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        this.transform.localPosition = (this.from * (1f - factor)) + (this.to * factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = new Vector3(1f, 1f, 1f);
    public Vector3 to = new Vector3(1f, 1f, 1f);

    /// <summary>Asks the UITable above to lay out again after each change of scale.</summary>
    public bool updateTable;

    protected override void OnUpdate(float factor)
    {
        this.transform.localScale = (this.from * (1f - factor)) + (this.to * factor);
        UITable table = this.updateTable ? NGUILayout.InParents<UITable>(this.transform) : null;
        if (table != null)
        {
            table.repositionNow = true;
        }
    }
}

/// <summary>Tweens the alpha of the widget or panel on this object (else the first one below it).</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        UIRect rect = this.GetComponent<UIRect>();
        if (rect == null)
        {
            rect = this.gameObject.GetComponentInChildren<UIRect>();
        }

        if (rect != null)
        {
            rect.alpha = (this.from * (1f - factor)) + (this.to * factor);
        }
    }
}
