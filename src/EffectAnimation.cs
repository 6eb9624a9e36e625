using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Deactivates the object when its effect animation has finished.
/// </summary>
public class EffectAnimation : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animation Effect;

    private void Update()
    {
        if (this.Effect.isPlaying == false && this.gameObject.activeSelf == true)
        {
            this.gameObject.SetActive(false);
        }
    }
}
