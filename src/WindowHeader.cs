using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Window header.
/// </summary>
public class WindowHeader : MonoBehaviour
{
    /// <summary>
    /// Gets our window header animations.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject HeaderAnimation;

    /// <summary>
    /// Star our position and alpha tweens.
    /// </summary>
    public void Start()
    {
        // Both tweens are rewound before playing so the header animates in from its start state
        // every time, not from where a previous run left it.
        HeaderAnimation.GetComponent<TweenPosition>().ResetToBeginning();
        HeaderAnimation.GetComponent<TweenAlpha>().ResetToBeginning();

        HeaderAnimation.GetComponent<TweenPosition>().PlayForward();
        HeaderAnimation.GetComponent<TweenAlpha>().PlayForward();
    }
}
