/*
 * One row of the contact picker: it remembers its list index and player name, and when its
 * checkbox changes it clears the other rows and copies or clears the receiver name in the message
 * window.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ContactSenderManager : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle Checkbox;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel PlayerName;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ItemBG;

    private int index;
    private string playerName;

    public void OnChanceSetCurrentNameAsReceiver()
    {
        // Other rows are unchecked first; this row's own checkbox keeps its value, which then
        // decides whether the receiver is set or emptied.
        ContactSender.SP.ToogleCheckbox(this.index);

        if (this.Checkbox.value)
        {
            MessageWindow.SP.ReceiverInput.value = this.playerName;
        }
        else
        {
            MessageWindow.SP.ReceiverInput.value = string.Empty;
        }
    }

    public void SetData(string name, int index, string spriteName)
    {
        this.index = index;
        this.playerName = name;
        this.PlayerName.text = name;
        this.ItemBG.spriteName = spriteName;
    }
}
