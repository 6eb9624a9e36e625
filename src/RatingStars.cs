/*
 * Forwards this button's fixed Star count to the shared AppRating instance, which lights that many
 * stars.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class RatingStars : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int Star;

    public void SetStars()
    {
        AppRating.SP.SetStarValue(Star);
    }
}
