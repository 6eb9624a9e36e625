// Stands in for NGUI's layout and scrolling helpers: UIGrid, UITable, UIScrollView, UIWrapContent, UICenterOnChild
// and SpringPanel. Children are placed in plain cells; no clipping or rendering.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Helpers of this stand-in (not NGUI API).</summary>
internal static class NGUILayout
{
    /// <summary>The direct children of t, in order, optionally only the active ones.</summary>
    public static List<Transform> Children(Transform t, bool onlyActive)
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform c in t.gameObject.GetComponentsInChildren<Transform>(true))
        {
            if (c.parent == t && (!onlyActive || c.gameObject.activeSelf))
            {
                list.Add(c);
            }
        }

        return list;
    }

    /// <summary>The first T on t or one of its parents.</summary>
    public static T InParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null)
            {
                return c;
            }
        }

        return null;
    }

    public static void Place(Transform t, float x, float y)
    {
        t.localPosition = new Vector3(x, y, t.localPosition.z);
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool repositionNow;

    /// <summary>Puts the children in cells: a row (or column) of maxPerLine cells (0: one line), line after line.</summary>
    public void Reposition()
    {
        List<Transform> children = NGUILayout.Children(this.transform, this.hideInactive);
        for (int i = 0; i < children.Count; i++)
        {
            int along = this.maxPerLine > 0 ? i % this.maxPerLine : i;
            int across = this.maxPerLine > 0 ? i / this.maxPerLine : 0;
            if (this.arrangement == Arrangement.Horizontal)
            {
                NGUILayout.Place(children[i], along * this.cellWidth, -across * this.cellHeight);
            }
            else
            {
                NGUILayout.Place(children[i], across * this.cellWidth, -along * this.cellHeight);
            }
        }
    }

    protected void Start()
    {
        this.Reposition();
    }

    protected void Update()
    {
        if (this.repositionNow)
        {
            this.repositionNow = false;
            this.Reposition();
        }
    }
}

public class UITable : MonoBehaviour
{
    public int columns;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    public bool repositionNow;

    /// <summary>Puts the children in equal cells as large as the largest widget (scale included), columns per row (0: one row).</summary>
    public void Reposition()
    {
        List<Transform> children = NGUILayout.Children(this.transform, this.hideInactive);
        float w = 0f, h = 0f;
        foreach (Transform c in children)
        {
            UIWidget widget = c.GetComponent<UIWidget>();
            if (widget != null)
            {
                w = Mathf.Max(w, widget.width * c.localScale.x);
                h = Mathf.Max(h, widget.height * c.localScale.y);
            }
        }

        for (int i = 0; i < children.Count; i++)
        {
            int column = this.columns > 0 ? i % this.columns : i;
            int row = this.columns > 0 ? i / this.columns : 0;
            NGUILayout.Place(children[i], column * w, -row * h);
        }
    }

    protected void Start()
    {
        this.Reposition();
    }

    protected void LateUpdate()
    {
        if (this.repositionNow)
        {
            this.repositionNow = false;
            this.Reposition();
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public Movement movement = Movement.Horizontal;

    public void UpdateScrollbars()
    {
        this.UpdateScrollbars(true);
    }

    /// <summary>Brings the scroll bars in line with the content; the stand-in's scroll views have no scroll bars.</summary>
    public virtual void UpdateScrollbars(bool recalculateBounds)
    {
    }
}

/// <summary>Lines up the children of a scroll view's content, itemSize apart, along the scroll view's direction.</summary>
public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;

    public void SortBasedOnScrollMovement()
    {
        bool horizontal = this.IsHorizontal();
        List<Transform> children = NGUILayout.Children(this.transform, false);
        children.Sort((a, b) => horizontal ? a.localPosition.x.CompareTo(b.localPosition.x) : b.localPosition.y.CompareTo(a.localPosition.y));
        this.ResetChildPositions(children, horizontal);
    }

    public void SortAlphabetically()
    {
        List<Transform> children = NGUILayout.Children(this.transform, false);
        children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        this.ResetChildPositions(children, this.IsHorizontal());
    }

    private bool IsHorizontal()
    {
        UIScrollView view = NGUILayout.InParents<UIScrollView>(this.transform);
        return view == null || view.movement != UIScrollView.Movement.Vertical;
    }

    private void ResetChildPositions(List<Transform> children, bool horizontal)
    {
        for (int i = 0; i < children.Count; i++)
        {
            NGUILayout.Place(children[i], horizontal ? i * this.itemSize : 0f, horizontal ? 0f : -i * this.itemSize);
        }
    }
}

/// <summary>Springs the scroll view's panel so that a child comes to the centre of its view.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;

    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUILayout.InParents<UIPanel>(this.transform);
        if (panel == null || target == null)
        {
            return;
        }

        // The target's position in the panel's space (scales and rotations of the chain are not applied).
        Vector3 offset = Vector3.zero;
        for (Transform t = target; t != null && t != panel.transform; t = t.parent)
        {
            offset += t.localPosition;
        }

        UIScrollView view = panel.GetComponent<UIScrollView>();
        float dx = offset.x - (panel.clipOffset.x + panel.baseClipRegion.x);
        float dy = offset.y - (panel.clipOffset.y + panel.baseClipRegion.y);
        if (view != null && view.movement == UIScrollView.Movement.Horizontal)
        {
            dy = 0f;
        }
        else if (view != null && view.movement == UIScrollView.Movement.Vertical)
        {
            dx = 0f;
        }

        Vector3 position = panel.transform.localPosition;
        SpringPanel.Begin(panel.gameObject, new Vector3(position.x - dx, position.y - dy, position.z), this.springStrength);
    }
}

/// <summary>Moves the panel's transform towards target, shifting its clip offset the other way.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent(typeof(SpringPanel)) as SpringPanel;
        }

        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    protected void Update()
    {
        Vector3 before = this.transform.localPosition;
        float k = 1f - (float)System.Math.Pow(1.0 - System.Math.Min(1.0, 0.001 * this.strength), System.Math.Min(RealTime.deltaTime, 1.0) * 1000.0);
        Vector3 after = before + ((this.target - before) * k);
        if (Vector3.Distance(after, this.target) < 0.01f)
        {
            after = this.target;
            this.enabled = false;
        }

        this.transform.localPosition = after;
        UIPanel panel = this.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset = new Vector2(panel.clipOffset.x - (after.x - before.x), panel.clipOffset.y - (after.y - before.y));
        }
    }
}
