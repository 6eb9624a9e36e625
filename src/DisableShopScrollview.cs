/*
 * Each frame, while no tutorial is running, turns off scrolling on four shop scroll views whenever
 * any popup is open, and turns it back on once the popup list is empty. The script keeps no state
 * of its own: the state lives only in the enabled flag of each view's UIScrollView component.
 * During the tutorial the flags are left exactly as they were, so a view disabled by a popup stays
 * disabled until the tutorial ends.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class DisableShopScrollview : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform BoosterScrollview;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform BuildingScrollview;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform ResourceScrollview;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform ShieldScrollview;

    /// <summary>
    /// All four transforms must be assigned and each must carry a UIScrollView. GetComponent is
    /// called on every one each frame, and reading enabled on a missing component would throw here.
    /// </summary>
    private void Update()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            if (PopupManager.Instance.ActivePopups.Count > 0)
            {
                // Each flag is written only when it differs from the wanted value, so frames with
                // no change leave the components untouched.
                if (this.BuildingScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.BuildingScrollview.GetComponent<UIScrollView>().enabled = false;
                }

                if (this.ResourceScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.ResourceScrollview.GetComponent<UIScrollView>().enabled = false;
                }

                if (this.ShieldScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.ShieldScrollview.GetComponent<UIScrollView>().enabled = false;
                }

                if (this.BoosterScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.BoosterScrollview.GetComponent<UIScrollView>().enabled = false;
                }
            }
            else
            {
                if (!this.BuildingScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.BuildingScrollview.GetComponent<UIScrollView>().enabled = true;
                }

                if (!this.ResourceScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.ResourceScrollview.GetComponent<UIScrollView>().enabled = true;
                }

                if (!this.ShieldScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.ShieldScrollview.GetComponent<UIScrollView>().enabled = true;
                }

                if (!this.BoosterScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.BoosterScrollview.GetComponent<UIScrollView>().enabled = true;
                }
            }
        }
    }
}
