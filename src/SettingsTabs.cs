/*
 * A tab button that passes its Category to SettingsWindow.SP.SetCategory only when it differs from
 * GetCategory, so clicking the active tab does nothing.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary> A settings tabs. </summary>
public class SettingsTabs : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public int Category;

    public void OnClickSetCategory()
    {
        if (this.Category != SettingsWindow.SP.GetCategory())
        {
            SettingsWindow.SP.SetCategory(this.Category);
        }
    }
}
