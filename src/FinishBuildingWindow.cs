/*
 * Offers to finish a building's construction or upgrade at once for coins. Init stores the
 * building ID and sends a skip-cost request. ShowPopup stores the end time, state and name, then
 * shows a confirmation whose OK button calls Finish by method name. Finish recomputes the price at
 * click time. It either sends the instant-finish request for the stored state or shows a
 * coin-shortage popup that links to payment.
 */
using System;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using Assets;

public class FinishBuildingWindow : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static FinishBuildingWindow SP;

	private string buildingID;
	private string buildingName = string.Empty;
	private int endTime;
	private Building.BuildingStates state;
	private int skipCosts;
	private string tmp = string.Empty;
	
	private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}
	}

	public void Finish()
	{
		// The price is the remaining time divided by 60, raised to 0.56, minus 5, with a floor of
		// 1, rounded up. For 6000 remaining: 100^0.56 ≈ 13.18, minus 5 gives 8.18, so 9 coins.
		// Below about 1470 remaining the floor gives 1.
		skipCosts = Mathf.CeilToInt(Mathf.Max(1, Mathf.Pow((endTime - TimerController.GetTimestamp()) / 60f, 0.56f) - 5));
		
		if (Player.SP.CurrentPlayerData.Coins >= skipCosts)
		{
			// Nothing is sent while another network request runs, or when the state is neither
			// Building nor Upgrading.
			if (!NetworkController.SP.RequestInProgress)
			{
				if (state == Building.BuildingStates.Building)
				{
					NetworkFunctionsBuildings.SP.FinishBuildingInstant(buildingID);
				}
				else if (state == Building.BuildingStates.Upgrading)
				{
					NetworkFunctionsBuildings.SP.FinishUpgradeInstant(buildingID);
				}
			}
		}
		else
		{
			tmp = Translation.SP.GetTranslation("ERROR_CODE_87");
			tmp = tmp.Replace("##Currency##", skipCosts.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
			// OK here invokes OpenPayment by method name, so that name must stay in step.
			PopupManager.NewPopup(tmp, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
			SoundController.SP.PlaySound(SoundController.Clips.Error);
		}
	}
	
	public void Init(string buildingID)
	{
		this.buildingID = buildingID;
		NetworkFunctionsBuildings.SP.GetSkipCostsRequest(buildingID);
	}
		
	public void OpenPayment()
	{
		PaymentWindow.SP.Init();
	}
	
	public void ShowPopup(int endTime, Building.BuildingStates buildingState, string bname)
	{
		state = buildingState;
		buildingName = bname;
		
		this.endTime = endTime;

		// The same formula as in Finish, computed now for display in the popup.
		skipCosts = Mathf.CeilToInt(Mathf.Max(1, Mathf.Pow((this.endTime - TimerController.GetTimestamp()) / 60f, 0.56f) - 5));
		
		tmp = Translation.SP.GetTranslation("FINISH_BUILDING_CONFIRM");
		tmp = tmp.Replace("##Name##", buildingName);
		PopupManager.NewPopup(tmp, Translation.SP.GetTranslation("FINISH_BUILDING_CONFIRM_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "Finish"), skipCosts);
	}
}
