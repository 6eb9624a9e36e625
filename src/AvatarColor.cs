using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary> An avatar color. </summary>
public class AvatarColor : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UISprite ColorBG;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject Locked;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public int Category;

    /// <summary> Initializes this object. </summary>
    /// <param name="isLocked"> true if this object is locked. </param>
    public void Init(bool isLocked)
    {
        // The locked overlay follows isLocked, while the background is set to "bg_yes" in both
        // cases.
        this.Locked.SetActive(isLocked);
        this.ColorBG.spriteName = "bg_yes";
    }

    public void OnClickSetColor()
    {
    }
}
