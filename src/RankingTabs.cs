using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// Class for ranking category tabs.
/// </summary>
public class RankingTabs : MonoBehaviour
{
	/// <summary>
	/// Gets or sets the category type.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public int Category;

	/// <summary>
	/// Called when the category button is clicked.
	/// </summary>
	public void OnClickSetCategory()
	{
		// The category value set on this tab is passed to the ranking window.
		RankingWindow.SP.SetCategory(this.Category);
	}
}
