using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Defines the <see cref="TutorialFightHUD" />.
/// </summary>
public class TutorialFightHUD : MonoBehaviour
{
    #region public variables

    /// <summary>
    /// Only the first instance to wake sets this reference.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static TutorialFightHUD SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Button;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel TutorialDescription;

    #endregion
    #region public methods

    /// <summary>
    /// Init hud at the start.
    /// </summary>
    /// <param name="description"> The description text. </param>
    /// <param name="showButton"> The button state. </param>
    public void Init(string description, bool showButton)
    {
        this.TutorialDescription.text = description;
        // With showButton false, the button is hidden and OnClickChangeStep can't be clicked.
        this.Button.SetActive(showButton);
    }

    /// <summary>
    /// Change tutorial step if popup message exist.
    /// </summary>
    public void OnClickChangeStep()
    {
        // move next message or next tutorial step
        if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep < 0)
        {
            // player can click only once in fight, change value for skip tutorial fight step
            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
            // Negative steps move further down. For example, -1, set by TutorialInfo at step 2,
            // becomes -2.
            playerData.Tutorial.TutorialStep -= 1;
            // Reassigned so that CurrentPlayerData's setter receives the changed data.
            Player.SP.CurrentPlayerData = playerData;
            // This runs after the step is stored, so it sees the new value.
            TutorialController.SP.BeginNextStep();
        }
        else
        {
            // Non-negative steps advance within the current tutorial step.
            TutorialController.SP.ChangeTutorialStep();
        }
    }
    #endregion
    #region private methods

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    #endregion
}
