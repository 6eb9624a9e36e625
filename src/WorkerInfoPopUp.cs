using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class WorkerInfoPopUp : MonoBehaviour
{
    #region FIELDS

    /// <summary>
    /// Gets the singleton instance of this class.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static WorkerInfoPopUp SP;

    /// <summary>
    /// The worker employment label.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel WorkerEmployment;

    #endregion

    #region METHODS

    /// <summary>
    /// Initializes this pop up.
    /// </summary>
    public void Init()
    {
        // The template holds the ##Current## and ##Max## placeholders; each one is replaced with a
        // plain number.
        string employmentText = Translation.SP.GetTranslation("WORKER_EMPLOYMENT");
        employmentText = employmentText.Replace("##Current##", Player.SP.CurrentPlayerData.CurrentWorkers.ToString());
        employmentText = employmentText.Replace("##Max##", Player.SP.CurrentPlayerData.MaximumWorkers.ToString());
        this.WorkerEmployment.text = employmentText;
    }

    /// <summary>
    /// User pushed the close window button.
    /// </summary>
    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    #endregion
}
