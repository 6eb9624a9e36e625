/*
 * Button handler that opens the game's store page at Player.SP.GameURL.
 */
using UnityEngine;

public class CheckVersionWindow : MonoBehaviour
{
	public void OnClickOpenAppStore()
	{
		Application.OpenURL(Player.SP.GameURL);
	}
}
