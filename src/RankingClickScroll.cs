using UnityEngine;

/// <summary>
/// Click script for the ranking scroll buttons.
/// </summary>
public class RankingClickScroll : MonoBehaviour
{
	/// <summary>
	/// Called when back button is clicked.
	/// </summary>
	public void OnClickGetPrevoiusPage()
	{
		// Pages back by one; any clamping of the page number is left to SetPageCounter.
		RankingWindow.SP.SetPageCounter(-1);
	}

	/// <summary>
	/// Called when next button is clicked.
	/// </summary>
	public void OnClickGetNextPage()
	{
		// Pages forward by one.
		RankingWindow.SP.SetPageCounter(1);
	}
}
