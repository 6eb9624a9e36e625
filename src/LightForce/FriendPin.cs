/*
 * Drives one pin shown while visiting a friend's sector. Init binds it to an entry in
 * Friends.SP.FriendPins by id, picks the resource texture, shows the amount and starts the pulsing
 * scale animation. A click adds the id to NetworkFunctionsFriends.SP.FriendPins and records quest
 * data for pins that carry a resource. It sends the collect request once the pending clicks cover
 * every remaining pin, and activates the next pin queued on the same building. Init must run
 * before Clicked, since both read the table through pinId.
 */
#pragma warning disable 1591

namespace LightForce
{
  using Assets;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  public class FriendPin : MonoBehaviour
  {
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static FriendPin SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public MeshRenderer AnimationResource;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animator DropAni;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Lightrail;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PinLabel;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public MeshRenderer Resource;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public TextMesh ResourceAmount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Texture[] ResourceTextures;

    private float destroyTime;
    private int pinId;

    public void Clicked()
    {
      // Clicks on ids that are not in the friend's pin table are ignored.
      if (Friends.SP.FriendPins.ContainsKey(this.pinId))
      {
        this.DropAni.gameObject.GetComponent<PinAnimation>().ActivatePinAnimation(false);
        NetworkFunctionsFriends.SP.FriendPins.Add(this.pinId);
        // A resource value of -1 marks a pin with no resource, so only pins with a real resource
        // type feed the quest data.
        if (Friends.SP.FriendPins[this.pinId].Resource > (GameResources.RessourceTyp)(-1))
        {
          QuestController.SP.SaveFriendQuestData(Friends.SP.FriendPins[this.pinId].Amount);
        }

        // Example: with PinMax 5 and PinDone 2, the request goes out when the third pin of this
        // visit is clicked, and the HUD then shows 3 + 2 = 5.
        if (NetworkFunctionsFriends.SP.FriendPins.Count == Friends.SP.CurrentVisitedFriend.PinMax - Friends.SP.CurrentVisitedFriend.PinDone)
        {
          NetworkFunctionsFriends.SP.CollectPinsRequest();
        }

        PlayerDataHUD.SP.UpdatePins(NetworkFunctionsFriends.SP.FriendPins.Count + Friends.SP.CurrentVisitedFriend.PinDone);
        // Takes this pin out of its building's queue, then activates whichever pin is now first in
        // that queue.
        Building.SP.SectorBuildings[Friends.SP.FriendPins[this.pinId].BuildingId].Building.GetComponent<AbstractBuilding>().FriendPins.Remove(this.gameObject);
        if (Building.SP.SectorBuildings[Friends.SP.FriendPins[this.pinId].BuildingId].Building.GetComponent<AbstractBuilding>().FriendPins.Count > 0)
        {
          Building.SP.SectorBuildings[Friends.SP.FriendPins[this.pinId].BuildingId].Building.GetComponent<AbstractBuilding>().FriendPins[0].SetActive(true);
        }

        // Lights the trail and switches the Animator into its end state.
        this.Lightrail.SetActive(true);
        this.DropAni.SetBool("StartEnd", true);
      }
    }

    public void CollectResource()
    {
      // Only drops the pin from the sector pin list; the friend collect request above is the only
      // network call here.
      BuildingController.SP.SectorFriendPins.Remove(this.gameObject);
    }

    public void DestroyPinLabel()
    {
      Destroy(this.PinLabel);
    }

    public void Init(int id)
    {
      // Resets the animator flag and hides the trail, so a reused pin starts idle.
      this.DropAni.SetBool("StartEnd", false);
      this.Lightrail.SetActive(false);
      this.pinId = id;
      // Resource -1 uses texture slot 12, and any other value indexes ResourceTextures directly,
      // so the array needs at least 13 entries and one for every resource value.
      if (Friends.SP.FriendPins[this.pinId].Resource == (GameResources.RessourceTyp)(-1))
      {
        this.Resource.material.mainTexture = this.ResourceTextures[12];
        this.AnimationResource.material.mainTexture = this.ResourceTextures[12];
      }
      else
      {
        this.Resource.material.mainTexture = this.ResourceTextures[(int)Friends.SP.FriendPins[this.pinId].Resource];
        this.AnimationResource.material.mainTexture = this.ResourceTextures[(int)Friends.SP.FriendPins[this.pinId].Resource];
      }

      this.ResourceAmount.text = Friends.SP.FriendPins[this.pinId].Amount.ToString();
      this.DropAni.gameObject.GetComponent<PinAnimation>().ActivatePinAnimation(true);
    }

    private void Awake()
    {
      if (SP == null)
      {
        SP = this;
      }
    }
  }
}
