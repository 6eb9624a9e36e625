/*
 * Scrolls a tab strip by one tab width per button press, animated in 10-unit steps from Update. A
 * click only sets a direction flag, and it is ignored while either direction is still running.
 * That keeps the two flags from ever being set together, so they can share the jumpWidth and time
 * counters.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ShopClickTabs : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform TabScrollview;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int TabWidth;
    
    private bool startBack = false;

    private bool startForward = false;

    /// <summary>
    /// Distance moved so far in the current scroll; reset to 0 when the scroll ends.
    /// </summary>
    private float jumpWidth = 0;

    private float time = 0;

    public void OnClickScrollBack()
    {
        if (!this.startBack && !this.startForward)
        {
            this.startBack = true;
        }
    }

    public void OnClickScrollForward()
    {
        if (!this.startBack && !this.startForward)
        {
            this.startForward = true;
        }
    }

    private void Update()
    {
        if (this.startBack)
        {
            // A 10-unit step is taken when more than 0.015 s has built up, at most once per frame,
            // until jumpWidth reaches TabWidth. With TabWidth 100 that is ten steps. With TabWidth
            // 95 the tenth step still runs from 90, so the strip moves 100.
            if (this.jumpWidth < this.TabWidth)
            {
                this.time += Time.deltaTime;
                if (this.time > 0.015f)
                {
                    this.time = 0;
                    this.jumpWidth += 10;
                    this.ScrollBack(10f);
                }
            }
            else
            {
                this.jumpWidth = 0;
                this.startBack = false;
            }
        }

        if (this.startForward)
        {
            if (this.jumpWidth < this.TabWidth)
            {
                this.time += Time.deltaTime;
                if (this.time > 0.015f)
                {
                    this.time = 0;
                    this.jumpWidth += 10;
                    this.ScrollForward(10f);
                }
            }
            else
            {
                this.jumpWidth = 0;
                this.startForward = false;
            }
        }
    }

    /// <summary>
    /// The transform and the panel's clipOffset move by opposite amounts, which keeps the visible
    /// clip area in place while the content shifts.
    /// </summary>
    private void ScrollBack(float offset)
    {
        this.TabScrollview.localPosition = new Vector3(this.TabScrollview.localPosition.x + offset, this.TabScrollview.localPosition.y, this.TabScrollview.localPosition.z);
        this.TabScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.TabScrollview.GetComponent<UIPanel>().clipOffset.x - offset, this.TabScrollview.GetComponent<UIPanel>().clipOffset.y);
    }
    
    private void ScrollForward(float offset)
    {
        this.TabScrollview.localPosition = new Vector3(this.TabScrollview.localPosition.x - offset, this.TabScrollview.localPosition.y, this.TabScrollview.localPosition.z);
        this.TabScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.TabScrollview.GetComponent<UIPanel>().clipOffset.x + offset, this.TabScrollview.GetComponent<UIPanel>().clipOffset.y);
    }
}
