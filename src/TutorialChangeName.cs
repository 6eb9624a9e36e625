using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Defines the <see cref="TutorialChangeName" />.
/// </summary>
public class TutorialChangeName : MonoBehaviour 
{
    #region public variables

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel PlayerName;

    #endregion
    #region public methods

    /// <summary>
    /// Executed when player click on Change name button.
    /// </summary>
    public void OnClickChangeName()
    {
        // Called from the Change name button. The label's text is sent unchanged as the new name.
        NetworkFunctionsPlayer.SP.ChangePlayerNameRequest(this.PlayerName.text);
    }

    #endregion
}
