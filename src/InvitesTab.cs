#pragma warning disable SA1309
using UnityEngine;

/// <summary>
/// The class for the invites tabs. It selects the invites category.
/// </summary>
public class InvitesTab : MonoBehaviour
{
    /// <summary>
    /// The category.
    /// </summary>
    public int Category;

    /// <summary>
    /// Raises the buton set category event.
    /// </summary>
    public void OnClickSetCategory()
    {
        // Category must be 0 or 1; other values do nothing in SetCategory.
        InvitesOverview.SP.SetCategory(this.Category);
    }
}
