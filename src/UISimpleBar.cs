/*
 * A progress bar driven by property setters: setting CurrentValue, MaxValue or BarText stores the
 * value and redraws. The sprite's size at Awake counts as the full length. The bar's width or
 * height becomes that length times the current-to-max ratio, capped at 1, and the sprite is hidden
 * when the max is zero. The label shows BarText if one is set, otherwise the rounded current
 * value, optionally followed by the max.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class UISimpleBar : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Bar;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Text;

    [SerializeField]
    private float currentValue;

    [SerializeField]
    private float maxValue;

    [SerializeField]
    private string barText;
    /// <summary>
    /// Full-size bar dimensions, captured in Awake before any resizing.
    /// </summary>
    private Vector2 sizeMax;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public bool Horizontal = true;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public bool ShowMaxValue = true;

    /*******************************
     *       Public Properties     *
     *******************************/
    public float CurrentValue
    {
        set
        {
            this.currentValue = value;
            this.UpdateGraphics();
        }
    }

    public float MaxValue
    {
        set
        {
            // Stored as an absolute value so that a negative maximum still gives a positive ratio.
            this.maxValue = Mathf.Abs(value);
            this.UpdateGraphics();
        }
    }

    public string BarText
    {
        set
        {
            this.barText = value;
            this.UpdateGraphics();
        }
    }

    private void Awake()
    {
        // Clears any serialized text so the numeric label is used until BarText is set.
        this.barText = string.Empty;
        this.sizeMax = new Vector2(this.Bar.width, this.Bar.height);
        this.UpdateGraphics();
    }

    private void UpdateGraphics()
    {
        if (this.Bar != null)
        {
            if (this.maxValue > 0f)
            {
                this.Bar.enabled = true;

                // Example: current 30, max 120 and a full horizontal width of 200 give a ratio of
                // 0.25 and a width of 50.
                float value = this.currentValue / this.maxValue;

                if (value > 1f)
                {
                    value = 1f;
                }

                if (this.Horizontal)
                {
                    this.Bar.width = Mathf.RoundToInt(value * this.sizeMax.x);
                }
                else
                {
                    this.Bar.height = Mathf.RoundToInt(value * this.sizeMax.y);
                }
            }
            else
            {
                this.Bar.enabled = false;
            }
        }

        if (this.Text != null)
        {
            // Empty barText selects the numeric display, for example "30 / 120" when ShowMaxValue
            // is true.
            if (this.barText.Equals(string.Empty))
            {
                this.Text.text = Mathf.Round(this.currentValue).ToString();

                if (this.ShowMaxValue)
                {
                    this.Text.text += " / " + Mathf.Round(this.maxValue);
                }
            }
            else
            {
                this.Text.text = this.barText;
            }
        }
    }  
}
