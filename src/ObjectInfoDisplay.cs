using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// An NGUI panel that follows a world object on the screen, with an optional label, sprite, button,
/// progress bar and countdown timer.
/// </summary>
public class ObjectInfoDisplay : MonoBehaviour
{
    /// <summary>
    /// Used for an animation in the InfoDisplay. Example: A shield appears on top of the object.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AnimationObject;

    /// <summary>
    /// InfoDisplayButton is a button on the InfoDisplay.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIButton InfoDisplayButton;

    /// <summary>
    /// InfoDisplayLabel is a Text label for the info-display.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel InfoDisplayLabel;

    /// <summary>
    /// ProgressBarer is a progress bar for the info-display.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIProgressBar InfoDisplayProgressBar;

    /// <summary>
    /// The progress bar inlay image of the information display.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite InfoDisplayProgressBarInlay;

    /// <summary>
    /// InfoDisplaySprite is a Sprite on the InfoDisplay.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite InfoDisplaySprite;

    /// <summary>
    /// currentValue and maxValue are not read in this class.
    /// </summary>
    private int currentValue;
    private int maxValue;
    /// <summary>
    /// The last text set here; the timer puts it in front of the time on every refresh.
    /// </summary>
    private string text;

    /// <summary>
    /// Below zero until a timer is set, so no countdown runs by default.
    /// </summary>
    private float timer = -1f;

    /// <summary>
    /// Gets or sets the transform object.
    /// </summary>
    public Transform TransformObject { get; set; }

    /// <summary>
    /// Gets or sets the position change.
    /// </summary>
    public Vector2 PositionChange { get; set; }

    /// <summary>
    /// Gets or sets the timer.
    /// </summary>
    public float Timer
    {
        get { return this.timer; }
        set { this.timer = value; }
    }

    /// <summary>
    /// Activate the info display.
    /// </summary>
    public void Activate()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Changes the button event.
    /// </summary>
    /// <param name="buttonEvent">The button event.</param>
    public void ChangeButtonEvent(EventDelegate buttonEvent)
    {
        // Clears the old click handlers first, so only this new event runs.
        if (this.InfoDisplayButton != null)
        {
            this.InfoDisplayButton.onClick.Clear();
            this.InfoDisplayButton.onClick.Add(buttonEvent);
        }
        else
        {
            Debug.LogWarning("You want to change an event from an InfoDisplay, but you need to set the InfoDisplayButton in the object.");
        }
    }

    /// <summary>
    /// Changes the progress bar.
    /// </summary>
    /// <param name="currentValue">The current value.</param>
    /// <param name="maxValue">The maximum value.</param>
    public void ChangeProgressBar(int currentValue, int maxValue)
    {
        if (this.InfoDisplayProgressBar != null)
        {
            // The float cast avoids integer division: 3 and 4 give 0.75. A maxValue of 0 gives
            // infinity or NaN.
            this.InfoDisplayProgressBar.value = (float)currentValue / maxValue;
        }
        else
        {
            Debug.LogWarning("You need to set the InfoDisplayProgressbar in the object, if you want to use a progress bar.");
        }
    }

    /// <summary>
    /// Changes the sprite.
    /// </summary>
    /// <param name="spriteName">Name of the sprite.</param>
    /// <param name="spriteAtlas">The sprite atlas.</param>
    public void ChangeSprite(string spriteName, UIAtlas spriteAtlas = null)
    {
        if (this.InfoDisplaySprite != null)
        {
            if (spriteAtlas != null)
            {
                this.InfoDisplaySprite.atlas = spriteAtlas;
            }

            this.InfoDisplaySprite.spriteName = spriteName;
        }
        else
        {
            Debug.LogWarning("You want to change a sprite from an InfoDisplay, but you need to set the InfoDisplaySprite in the object.");
        }
    }

    /// <summary>
    /// Changes the text.
    /// </summary>
    /// <param name="text">The text.</param>
    public void ChangeText(string text)
    {
        if (this.InfoDisplayLabel != null)
        {
            // Stored so the timer can add the time after it later.
            this.text = text;

            this.InfoDisplayLabel.text = text;
        }
        else
        {
            Debug.LogWarning("You want to change the text from an InfoDisplay, but you need to set the InfoDisplayLabel in the object.");
        }
    }

    /// <summary>
    /// Changes the timer.
    /// </summary>
    /// <param name="timer">The timer.</param>
    public void ChangeTimer(int timer)
    {
        if (this.InfoDisplayLabel != null)
        {
            // Timer starts below zero; a value set here refreshes the label until it goes below zero;
            // passing a negative value turns the countdown off.
            this.Timer = timer;
        }
        else
        {
            Debug.LogWarning("You need to set the InfoDisplayLabel in the object, if you want to use a timer.");
        }
    }

    /// <summary>
    /// Deactivates the info display.
    /// </summary>
    public void Deactivate()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys the info display.
    /// </summary>
    public void Destroy()
    {
        Destroy(this.gameObject);
    }

    private void LateUpdate()
    {
        try
        {
            // Puts the world position on the screen, adds the pixel offset, then brings it back
            // through the NGUI camera. If the followed object or a camera is missing, the
            // exception is caught and only logged.
            Vector2 position = Camera.main.WorldToScreenPoint(this.TransformObject.position);

            this.transform.localScale = new Vector3(1f, 1f, 1f);
            this.transform.position = UICamera.currentCamera.ScreenToWorldPoint(position + this.PositionChange);
        }
        catch
        {
            Debug.Log("Info object destroy");
        }
    }

    private void Update()
    {
        if (this.Timer >= 0f)
        {
            // Changes the label only on frames that pass a whole-second mark, not on every frame.
            if (this.Timer - Time.deltaTime <= Mathf.Floor(this.Timer))
            {
                // Under 3600 shows minutes and seconds, under 86400 shows hours and minutes, and
                // from there on shows days and hours.
                if (this.Timer < 3600f)
                {
                    // Requires InfoDisplayLabel; ChangeTimer checks that, and a timer that was
                    // never set stays below zero, so this does not run.
                    this.InfoDisplayLabel.text = this.text + TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.Timer), TimeAddon.TimeFormatOptions.MinutesSeconds);
                }
                else if (this.Timer >= 3600f && this.Timer < 86400f)
                {
                    this.InfoDisplayLabel.text = this.text + TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.Timer), TimeAddon.TimeFormatOptions.HoursMinutes);
                }
                else if (this.Timer >= 86400f)
                {
                    this.InfoDisplayLabel.text = this.text + TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.Timer), TimeAddon.TimeFormatOptions.DaysHours);
                }
            }

            this.Timer -= Time.deltaTime;
        }
    }
}
