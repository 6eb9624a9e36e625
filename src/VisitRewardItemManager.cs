#pragma warning disable SA1309
#pragma warning disable SA1401
using UnityEngine;

/// <summary>
/// Item in the visit reward window.
/// </summary>
public class VisitRewardItemManager : MonoBehaviour
{
    /// <summary>
    /// The resource.
    /// </summary>
    public UISprite Resource;

    /// <summary>
    /// The amount.
    /// </summary>
    public UILabel Amount;

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="resource">Resource type.</param>
    /// <param name="amount">Amount.</param>
    public void SetData(GameResources.RessourceTyp resource, string amount)
    {
        this.Amount.text = amount;

        // None shows a star; other types use an icon named by their numeric value, e.g.
        // ressourceIcon_3.
        if (resource == GameResources.RessourceTyp.none)
        {
            this.Resource.spriteName = "icon_star";
        }
        else
        {
            this.Resource.spriteName = "ressourceIcon_" + (int)resource;
        }
    }
}
