/*
 * Passes one call on to its RocketSilo. With SwitchRocket set it swaps the rockets; otherwise it
 * hides the second rocket and plays the explosion, so one component can trigger either step
 * depending on its flag.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class DestroyAnimation : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public RocketSilo ParentObject;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public bool SwitchRocket;

    public void Destroy()
    {
        if (this.SwitchRocket == true)
        {
            this.ParentObject.SwitchRockets();
        }
        else
        {
            this.ParentObject.Destroy();
        }
    }
}
