/*
 * Each frame, tells a ring menu on the parent to reposition: BuildMenuHUD when HUD is 1,
 * UpdateWallsHUD when it is 2, nothing otherwise.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class RepositionHUD : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int HUD;

    private void Update()
    {
        try
        {
            switch (HUD)
            {
                case 1:
                    transform.parent.GetComponent<BuildMenuHUD>().RingMenuPositioning();
                    break;

                case 2:
                    transform.parent.GetComponent<UpdateWallsHUD>().RingMenuPositioning();
                    break;
            }
        }
        catch
        {
            // Exceptions, such as from a missing parent or component, are only logged, once per
            // frame.
            Debug.Log("HUD object destroy");
        }
    }
}
