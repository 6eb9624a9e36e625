// Stands in for NGUI's input controls (button, toggle, input, bars, popup list) and UICamera: they keep their values and
// run their EventDelegates; no rendering. Input is simulated by whoever sends OnClick/OnPress or sets values.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite;

    public bool isEnabled
    {
        get { return this.enabled; }
    }

    protected virtual void OnPress(bool isPressed)
    {
    }

    /// <summary>Sent to the button's GameObject when it is clicked: runs onClick with current set to this button.</summary>
    protected virtual void OnClick()
    {
        if (current == null && this.isEnabled)
        {
            current = this;
            try
            {
                EventDelegate.Execute(this.onClick);
            }
            finally
            {
                current = null;
            }
        }
    }
}

/// <summary>Scales the button on hover and press; without rendering it has nothing to do.</summary>
public class UIButtonScale : MonoBehaviour
{
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    private bool state;

    public bool value
    {
        get
        {
            return this.state;
        }

        set
        {
            if (this.state != value)
            {
                this.state = value;
                if (current != null)
                {
                    return; // set by another toggle's onChange (a radio group clearing its others): NGUI notifies only the first change
                }

                current = this;
                try
                {
                    EventDelegate.Execute(this.onChange);
                }
                finally
                {
                    current = null;
                }
            }
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    private string selected;

    public string value
    {
        get
        {
            return this.selected;
        }

        set
        {
            if (this.selected != value)
            {
                this.selected = value;
                UIPopupList previous = current;
                current = this;
                try
                {
                    EventDelegate.Execute(this.onChange);
                }
                finally
                {
                    current = previous;
                }
            }
        }
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    private string current = string.Empty;

    /// <summary>The text typed; a new value is shown in the label.</summary>
    public string value
    {
        get
        {
            return this.current;
        }

        set
        {
            if (this.current != value)
            {
                this.current = value;
                if (this.label != null)
                {
                    this.label.text = value;
                }
            }
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    private float current;

    /// <summary>A changed value runs onChange (a slider dragged by the player).</summary>
    public float value
    {
        get
        {
            return this.current;
        }

        set
        {
            float before = this.current;
            this.current = Mathf.Clamp(value, 0f, 1f);
            if (before != this.current)
            {
                EventDelegate.Execute(this.onChange);
            }
        }
    }
}

public class UIScrollBar : UIProgressBar
{
}

/// <summary>The UI's event camera. hoveredObject is the object under the pointer, set by whoever simulates input.</summary>
public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;

    private static UICamera first;

    /// <summary>The camera of the first UICamera that was enabled.</summary>
    public static Camera mainCamera
    {
        get { return first != null ? first.GetComponent<Camera>() : null; }
    }

    /// <summary>The camera the current event comes from: the UI camera.</summary>
    public static Camera currentCamera
    {
        get { return mainCamera; }
    }

    protected void OnEnable()
    {
        if (first == null)
        {
            first = this;
        }
    }

    protected void OnDisable()
    {
        if (first == this)
        {
            first = null;
        }
    }
}
