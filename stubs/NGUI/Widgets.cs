// Stands in for NGUI's widgets, panel and root: they keep what the code sets and give it back (no rendering).
using System.Collections.Generic;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public virtual float alpha { get; set; } = 1f;
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;

    public override float alpha
    {
        get { return this.color.a; }
        set { this.color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UIFilledSprite : UISprite
{
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIPanel : UIRect
{
    public Vector2 clipOffset;

    /// <summary>Clip region: centre (x, y) and size (z, w).</summary>
    public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);

    public Vector2 GetViewSize()
    {
        return new Vector2(this.baseClipRegion.z, this.baseClipRegion.w);
    }
}

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    public int activeHeight = 720;

    /// <summary>As NGUI's root of a fixed height: the screen's height is two world units, a pixel 2 / activeHeight of them.</summary>
    protected void Awake()
    {
        float size = 2f / this.activeHeight;
        this.transform.localScale = new Vector3(size, size, size);
    }

    protected void OnEnable()
    {
        list.Add(this);
    }

    protected void OnDisable()
    {
        list.Remove(this);
    }
}
