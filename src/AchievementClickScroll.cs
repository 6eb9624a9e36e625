/// <summary>
/// <para>---Summary begin---</para>
/// <para>Class for a button script to control the scroll view</para>
/// <para>in the achievement window.</para>
/// <para>---Summary end---</para>
/// </summary>
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// <para>---Summary begin---</para>
/// <para>Class for a button script to control the scroll view</para>
/// <para>in the achievement window.</para>
/// <para>---Summary end---</para>
/// </summary>
public class AchievementClickScroll : MonoBehaviour
{
    /// <summary>
    /// <para>A transform reference for the scroll view gameobject for the controller.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform TabScrollview;

    /// <summary>
    /// <para>OnClickEvent button scroll back in achievement scroll view.</para>
    /// </summary>
    public void OnClickScrollBack()
    {
        // The view moves back one 420-unit page only while the clip offset is above 0, so it never
        // scrolls before the first page.
        if (this.TabScrollview.GetComponent<UIPanel>().clipOffset.x - 420 > -420)
        {
            // Position and clip offset move by the same amount in opposite directions, so the
            // visible area follows the content. The scrollbars are then updated to match.
            this.TabScrollview.localPosition = new Vector3(this.TabScrollview.localPosition.x + 420, this.TabScrollview.localPosition.y, this.TabScrollview.localPosition.z);
            this.TabScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.TabScrollview.GetComponent<UIPanel>().clipOffset.x - 420, this.TabScrollview.GetComponent<UIPanel>().clipOffset.y);
            this.TabScrollview.GetComponent<UIScrollView>().UpdateScrollbars();
        }
    }

    /// <summary>
    /// <para>OnClickEvent button scroll forward in achievement scroll view.</para>
    /// </summary>
    public void OnClickScrollForward()
    {
        // The view moves forward only while offset + 860 stays below the page count times 740.
        // With 2 pages (limit 1480), offset 0 and 420 can move forward, but at 840 the sum is 1700
        // and the click does nothing.
        if (this.TabScrollview.GetComponent<UIPanel>().clipOffset.x + 860 < (RankingWindow.SP.GetPageCounter() * 740))
        {
            this.TabScrollview.localPosition = new Vector3(this.TabScrollview.localPosition.x - 420, this.TabScrollview.localPosition.y, this.TabScrollview.localPosition.z);
            this.TabScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.TabScrollview.GetComponent<UIPanel>().clipOffset.x + 420, this.TabScrollview.GetComponent<UIPanel>().clipOffset.y);
            this.TabScrollview.GetComponent<UIScrollView>().UpdateScrollbars();
        }
    }
}
