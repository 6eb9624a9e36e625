/*
 * Holds inspector-assigned references to the parts of one button: the button itself, a main label,
 * a left label, a currency label and sprite, and a general sprite. It has no behavior of its own.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class GenericButton : MonoBehaviour
{
    /// <summary>
    /// These fields are public so the Unity inspector and other scripts can reach them, and the
    /// attribute silences the style rule against public fields.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIButton ButtonScript;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel LabelScript;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel LabelLeftScript;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel CurrencyLabelScript;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite CurrencySpriteScript;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SpriteScript;
}
