using UnityEngine;

using System.Diagnostics.CodeAnalysis;

public class ActivityReward : MonoBehaviour
{
	#region Properties

	public int Id { get; private set; } 
	
	#endregion

	#region Members

	/// <summary>
	/// The picture.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Picture;
	
	/// <summary>
	/// The resource amount.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel ResourceAmount;
	
	/// <summary>
	/// The reward background.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite RewardBG;
	
	#endregion

	#region Public methods
	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name='iconName'>
	/// Icon name.
	/// </param>
	/// <param name='amount'>
	/// Amount.
	/// </param>
	public void SetResourceData(int id, string amount, string iconName, bool chosen)
	{
		// Id is kept so a later refresh can match this slot to a reward by Id and highlight it
		// once it is chosen.
		Id					= id;
		ResourceAmount.text = amount;
		Picture.spriteName	= iconName;
		
		// Chosen rewards get the gold background and all others the plain one, so reused slots
		// never keep a stale highlight.
		if(chosen)
		{
			RewardBG.spriteName = "hg_belohnung_gold";	
		}
		else
		{
			RewardBG.spriteName = "hud_kampf";	
		}
	}

	/// <summary>
	/// Only ever turns the highlight on; nothing here turns it back off.
	/// </summary>
	public void SetActive()
	{
		RewardBG.spriteName = "hg_belohnung_gold";	
	}

	#endregion

}
