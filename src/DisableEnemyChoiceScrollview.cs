/*
 * Each frame outside the tutorial, turns the enemy list's UIScrollView off while any popup is open
 * and back on once none is. While the shield warning is up, it also rewrites that popup's text
 * from the selected enemy's current shield time. EnemyChoiceWindow passes it the selected id
 * through SetEnemyId.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// The DisableEnemyChoiceScroll is a class for disable the scroll buttons in enemy choice if popup is open.
/// </summary>
public class DisableEnemyChoiceScrollview : MonoBehaviour
{
    #region Fields

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform EnemyScrollview;

    /// <summary>
    /// Empty until SetEnemyId is called; until then the ContainsKey check below finds no enemy.
    /// </summary>
    private string enemyId = string.Empty;

    #endregion Fields

    #region Public Methods

    public void SetEnemyId(string id)
    {
        this.enemyId = id;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// The update method.
    /// </summary>
    private void Update()
    {
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;

        if (!playerData.Tutorial.IsTutorial)
        {
            if (PopupManager.Instance.ActivePopups.Count > 0)
            {
                if (this.EnemyScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.EnemyScrollview.GetComponent<UIScrollView>().enabled = false;
                }

                if (Fight.SP.EnemyChoice.ContainsKey(this.enemyId))
                {
                    // IsShieldPopUp limits this to the popup opened from EnemyChoiceWindow's fight
                    // button; the message is rebuilt every frame, so the shown time follows the
                    // current Shield value.
                    if (Fight.SP.EnemyChoice[this.enemyId].Shield > 0 && EnemyChoiceWindow.SP.IsShieldPopUp)
                    {
                        string message = Translation.SP.GetTranslation("ENEMY_SHIELD_IS_ACTIVE");
                        message = message.Replace("##Name##", Fight.SP.EnemyChoice[this.enemyId].Name);
                        message = message.Replace("##Time##", TimeAddon.ConvertSecondsToTimeString((int)Fight.SP.EnemyChoice[this.enemyId].Shield, TimeAddon.TimeFormatOptions.HoursMinutes));

                        PopupManager.UpdateLastPopup(message);
                    }
                }
            }
            else
            {
                if (!this.EnemyScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.EnemyScrollview.GetComponent<UIScrollView>().enabled = true;
                }
            }
        }
    }
    #endregion Private Methods
}
