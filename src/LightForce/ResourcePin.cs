/*
 * Drives the collect pin above a building in the player's own sector. Init binds it to a building
 * id, shows the stored resource texture (slot 12 for houses) and starts the pulse. Clicked checks
 * global storage. If the whole amount fits, or the building is a house, it removes the pin from
 * BuildingController.SP.SectorPins and plays the end animation. If only part fits, it opens a
 * popup whose buttons call ClearStorage or OpenStorageUpgrade by name. CollectResource then
 * requests resources or products according to the building type.
 */
#pragma warning disable 1591

namespace LightForce
{
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  public class ResourcePin : MonoBehaviour
  {
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static ResourcePin SP;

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

    /// <summary>
    /// How much of the stored amount still fits in storage, set only when storage can take just
    /// part of it.
    /// </summary>
    private int amount;
    private string buildingId;

    private string message = string.Empty;

    /// <summary>
    /// Finishes a collect without lighting the trail. The popup OK button calls it by name, so
    /// renaming it breaks that button.
    /// </summary>
    public void ClearStorage()
    {
      this.DropAni.gameObject.GetComponent<PinAnimation>().ActivatePinAnimation(false);
      this.DropAni.SetBool("StartEnd", true);
      BuildingController.SP.SectorPins.Remove(this.gameObject);
    }

    public void Clicked()
    {
      // Clicks are ignored while a network request is pending.
      if (!NetworkController.SP.RequestInProgress)
      {
        // Shows the full stored amount first; for resource buildings the partial branch replaces
        // it with the amount that fits.
        this.ResourceAmount.text = Building.SP.SectorBuildings[this.buildingId].Storage.Amount.ToString();
        if (Building.SP.SectorBuildings[this.buildingId].Type == Building.BuildingTypes.resource)
        {
          if (Storage.SP.CurrentAmount < Storage.SP.MaxAmount)
          {
            this.Lightrail.SetActive(true);
            // Example: with storage at 900 of 1000, a stored 80 gives 980 ≤ 1000 and is collected
            // whole. A stored 150 gives amount 100 and the text "100 / 150" plus the resource
            // name.
            if (Building.SP.SectorBuildings[this.buildingId].Storage.Amount + Storage.SP.CurrentAmount <= Storage.SP.MaxAmount)
            {
              BuildingController.SP.SectorPins.Remove(this.gameObject);
              this.DropAni.gameObject.GetComponent<PinAnimation>().ActivatePinAnimation(false);
              this.DropAni.SetBool("StartEnd", true);
            }
            else
            {
              this.amount = Storage.SP.MaxAmount - Storage.SP.CurrentAmount;
              this.ResourceAmount.text = this.amount.ToString();
              Player.PlayerData playerData = Player.SP.CurrentPlayerData;
              // During the tutorial a partial collect finishes at once without asking.
              if (playerData.Tutorial.IsTutorial)
              {
                this.ClearStorage();
              }
              else
              {
                this.message = Translation.SP.GetTranslation("FILL_STORAGE_TO_LIMIT");
                // Replaces ##Resource## in the translated text; the name key is built from the
                // resource enum's integer value.
                this.message = this.message.Replace("##Resource##", this.amount + " / " + Building.SP.SectorBuildings[this.buildingId].Storage.Amount + " " + Translation.SP.GetTranslation("RESOURCE_" + (int)Building.SP.SectorBuildings[this.buildingId].Storage.Resource));
                PopupManager.NewPopup(this.message, Translation.SP.GetTranslation("FILL_STORAGE_TO_LIMIT_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "ClearStorage"), new PopupManager.PopupButton(Translation.SP.GetTranslation("UPGRADE"), this, "OpenStorageUpgrade"));
              }
            }
          }
          else
          {
            // Storage is already full, so the popup offers only the upgrade.
            PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_95"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("UPGRADE"), this, "OpenStorageUpgrade"));
          }
        }
        else if (Building.SP.SectorBuildings[this.buildingId].Type == Building.BuildingTypes.production)
        {
          // Uses the same capacity checks as resource buildings, but lights the trail only on a
          // full collect and leaves the label at the full stored amount.
          if (Storage.SP.CurrentAmount < Storage.SP.MaxAmount)
          {
            if (Building.SP.SectorBuildings[this.buildingId].Storage.Amount + Storage.SP.CurrentAmount <= Storage.SP.MaxAmount)
            {
              BuildingController.SP.SectorPins.Remove(this.gameObject);
              this.DropAni.gameObject.GetComponent<PinAnimation>().ActivatePinAnimation(false);
              this.Lightrail.SetActive(true);
              this.DropAni.SetBool("StartEnd", true);
            }
            else
            {
              this.amount = Storage.SP.MaxAmount - Storage.SP.CurrentAmount;
              this.message = Translation.SP.GetTranslation("FILL_STORAGE_TO_LIMIT");
              this.message = this.message.Replace("##Resource##", this.amount + " / " + Building.SP.SectorBuildings[this.buildingId].Storage.Amount + " " + Translation.SP.GetTranslation("RESOURCE_" + (int)Building.SP.SectorBuildings[this.buildingId].Storage.Resource));
              PopupManager.NewPopup(this.message, Translation.SP.GetTranslation("FILL_STORAGE_TO_LIMIT_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "ClearStorage"), new PopupManager.PopupButton(Translation.SP.GetTranslation("UPGRADE"), this, "OpenStorageUpgrade"));
            }
          }
          else
          {
            PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_95"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("UPGRADE"), this, "OpenStorageUpgrade"));
          }
        }
        else if (Building.SP.SectorBuildings[this.buildingId].Type == Building.BuildingTypes.house)
        {
          BuildingController.SP.SectorPins.Remove(this.gameObject);
          this.DropAni.gameObject.GetComponent<PinAnimation>().ActivatePinAnimation(false);
          this.Lightrail.SetActive(true);
          // Houses label the free capacity rather than the stored amount; for example, MaxAmount
          // 50 with Amount 20 shows 30.
          this.ResourceAmount.text = (Building.SP.SectorBuildings[this.buildingId].Storage.MaxAmount - Building.SP.SectorBuildings[this.buildingId].Storage.Amount).ToString();
          this.DropAni.SetBool("StartEnd", true);
        }
      }
    }

    /// <summary>
    /// Only resource and production buildings send a request; other types do nothing here.
    /// </summary>
    public void CollectResource()
    {
      if (Building.SP.SectorBuildings[this.buildingId].Type == Building.BuildingTypes.resource)
      {
        NetworkFunctionsResources.SP.GetResources(Building.SP.SectorBuildings[this.buildingId].ID, true);
      }
      else if (Building.SP.SectorBuildings[this.buildingId].Type == Building.BuildingTypes.production)
      {
        NetworkFunctionsProduction.SP.GetProducts(Building.SP.SectorBuildings[this.buildingId].ID, true);
      }
    }

    public void DestroyPinLabel()
    {
      Destroy(this.PinLabel);
    }

    public string GetId()
    {
      return this.buildingId;
    }

    public void Init(string id)
    {
      this.DropAni.SetBool("StartEnd", false);
      this.Lightrail.SetActive(false);
      this.buildingId = id;
      // Houses use texture slot 12, and any other type indexes ResourceTextures with its storage
      // resource value.
      if (Building.SP.SectorBuildings[this.buildingId].Type == Building.BuildingTypes.house)
      {
        this.Resource.material.mainTexture = this.ResourceTextures[12];
        this.AnimationResource.material.mainTexture = this.ResourceTextures[12];
      }
      else
      {
        this.Resource.material.mainTexture = this.ResourceTextures[(int)Building.SP.SectorBuildings[this.buildingId].Storage.Resource];
        this.AnimationResource.material.mainTexture = this.ResourceTextures[(int)Building.SP.SectorBuildings[this.buildingId].Storage.Resource];
      }

      this.DropAni.gameObject.GetComponent<PinAnimation>().ActivatePinAnimation(true);
    }

    /// <summary>
    /// The popup's Upgrade buttons call this by name.
    /// </summary>
    public void OpenStorageUpgrade()
    {
      BuildingOverviewWindow.SP.OpenStorageUpgradeWindow();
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
