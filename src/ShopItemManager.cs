using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Manages the shop items.
/// </summary>
public class ShopItemManager : MonoBehaviour
{
    /// <summary>
    /// Stores whether the item is the current one or not.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Item;

    /// <summary>
    /// Stores the background of the building.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ItemBG;

    /// <summary>
    /// Stores the background of the counter or the new icon.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite NewBG;

    /// <summary>
    /// Stores the amount of buildings in base and new, if new icon is shown.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel New;

    /// <summary>
    /// Stores the name of the building.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ItemName;

    /// <summary>
    /// Stores the text and check if item is locked.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Level;

    /// <summary>
    /// Stores the background sprite of the level.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject LevelBG;

    /// <summary>
    /// Stores the icon which shows if the item is not unlocked.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite LockedIcon;

    /// <summary>
    /// Stores the picture of the building.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Picture;
    
    /// <summary>
    /// Stores the resource.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Resource;

    /// <summary>
    /// Stores the shine, when the item is active.-
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Shine;

    /// <summary>
    /// Stores the building model.
    /// </summary>
    private Transform buildingModell;

    /// <summary>
    /// Stores the end position in the grid.
    /// </summary>
    private Vector3 gridPos;

    /// <summary>
    /// Stores the shop item data.
    /// </summary>
    private ItemData item;

    /// <summary>
    /// Gets the itemid.
    /// </summary>
    /// <returns>
    /// The item id.
    /// </returns>
    public int GetId()
    {
        return this.item.ItemId;
    }

    /// <summary>
    /// Selects the current building.
    /// </summary>
    public void OnClickSelectBuilding()
    {
        ShopWindow.SP.CenterItem(this.transform);
    }

    /// <summary>
    /// Sets the visual appearance of the building in the preview.
    /// </summary>
    /// <param name="clicked">If set to <c>true</c> the shop item will be clicked.</param> 
    public void SetItemBG(bool clicked)
    {
        // The shine is switched off first and only turned back on in the clicked branch.
        this.Shine.SetActive(false);
        
        // Row 2 is the default offset into BuildingPrefabs; defense and wall entries use offset 9
        // instead. The same sum also picks the locked sprite name.
        int newModelRow = 2;

        // Any earlier preview is destroyed first so repeated calls never stack several models
        // under the picture.
        if (this.buildingModell != null)
        {
            Destroy(this.buildingModell.gameObject);
        }

        if (Shop.SP.ShopBuildingEntries[this.item.ItemId].Type == (int)Building.BuildingTypes.defense || Shop.SP.ShopBuildingEntries[this.item.ItemId].Type == (int)Building.BuildingTypes.wall)
        {
            newModelRow = 9;
        }

        if (clicked)
        {
            this.Shine.SetActive(true);

            if (!this.item.IsLocked)
            {
                this.ItemBG.spriteName = "Karte_s";

                this.Picture.GetComponent<UISprite>().enabled = false;
                this.LevelBG.SetActive(false);

                // The prefab index is the entry's Model plus the row offset, e.g. Model 14 with
                // offset 9 gives index 23.
                this.buildingModell = Instantiate(BuildingController.SP.BuildingPrefabs[Shop.SP.ShopBuildingEntries[this.item.ItemId].Model + newModelRow], new Vector3(), new Quaternion()) as Transform; // get model out of the BuildingPrefabs array
                this.buildingModell.name = "Preview_" + Shop.SP.ShopBuildingEntries[this.item.ItemId].Name;
                this.buildingModell.parent = this.Picture.transform;
                // The preview scale is ShopSize minus a tenth of it, rounded up; a ShopSize of 10
                // gives 9.
                int previewScale = Mathf.CeilToInt((this.buildingModell.GetComponent<AbstractBuilding>().ShopSize - (this.buildingModell.GetComponent<AbstractBuilding>().ShopSize / 10)));
                this.buildingModell.localScale = new Vector3(previewScale, previewScale, previewScale);
                // The preview is placed at z -200 with a fixed tilt so it sits in front of the
                // card sprites.
                this.buildingModell.localPosition = new Vector3(this.buildingModell.GetComponent<AbstractBuilding>().ShopPosition.x, this.buildingModell.GetComponent<AbstractBuilding>().ShopPosition.y, -200);
                this.buildingModell.rotation = Quaternion.Euler(345, 315, 15);

                // if tech center, stop flickering
                if (Shop.SP.ShopBuildingEntries[this.item.ItemId].Model + newModelRow == 23)
                {
                    this.buildingModell.GetComponent<AbstractBuilding>().ModelAnimation.transform.FindChild("Lightlist3").gameObject.SetActive(false);
                }

                // The preview is moved to the NGUI layer so the UI camera renders it together with
                // the card.
                ChangeLayer.SetLayerRecursively(this.buildingModell.gameObject, LayerMask.NameToLayer("NGUI"));

                // set correct texture on new model
                for (int i = 0; i < this.buildingModell.GetComponent<AbstractBuilding>().ShopBG.Length; i++)
                {
                    this.buildingModell.GetComponent<AbstractBuilding>().ShopBG[i].GetComponent<MeshRenderer>().material.mainTexture = this.buildingModell.GetComponent<AbstractBuilding>().ShopTextures[0];
                }
            }
            else
            {
                // Locked cards show a flat sprite named after the same prefab index instead of a
                // 3D model, with the level panel visible.
                this.ItemBG.spriteName = "Karte_i";

                this.Picture.GetComponent<UISprite>().enabled = true;
                this.LevelBG.SetActive(true);
                this.Picture.GetComponent<UISprite>().spriteName = "InactiveBuilding_" + (Shop.SP.ShopBuildingEntries[this.item.ItemId].Model + newModelRow);
            }
        }
        else
        {
            if (!this.item.IsLocked)
            {
                this.ItemBG.spriteName = "Karte_n";

                this.Picture.GetComponent<UISprite>().enabled = false;
                this.LevelBG.SetActive(false);

                this.buildingModell = Instantiate(BuildingController.SP.BuildingPrefabs[Shop.SP.ShopBuildingEntries[this.item.ItemId].Model + newModelRow], new Vector3(), new Quaternion()) as Transform; // get model out of the BuildingPrefabs array
                this.buildingModell.name = "Preview_" + Shop.SP.ShopBuildingEntries[this.item.ItemId].Name;
                this.buildingModell.parent = this.Picture.transform;
                int previewScale = Mathf.CeilToInt(this.buildingModell.GetComponent<AbstractBuilding>().ShopSize - (this.buildingModell.GetComponent<AbstractBuilding>().ShopSize / 10));
                this.buildingModell.localScale = new Vector3(previewScale, previewScale, previewScale);
                this.buildingModell.localPosition = new Vector3(this.buildingModell.GetComponent<AbstractBuilding>().ShopPosition.x, this.buildingModell.GetComponent<AbstractBuilding>().ShopPosition.y, -200);
                this.buildingModell.rotation = Quaternion.Euler(345, 315, 15);

                // if tech center, stop flickering
                if (Shop.SP.ShopBuildingEntries[this.item.ItemId].Model + newModelRow == 23)
                {
                    this.buildingModell.GetComponent<AbstractBuilding>().ModelAnimation.transform.FindChild("Lightlist3").gameObject.SetActive(false);
                }

                ChangeLayer.SetLayerRecursively(this.buildingModell.gameObject, LayerMask.NameToLayer("NGUI"));
            }
            else
            {
                this.ItemBG.spriteName = "Karte_i";

                this.Picture.GetComponent<UISprite>().enabled = true;
                this.LevelBG.SetActive(true);
                this.Picture.GetComponent<UISprite>().spriteName = "InactiveBuilding_" + (Shop.SP.ShopBuildingEntries[this.item.ItemId].Model + newModelRow);              
            }
        }
    }

    /// <summary>
    /// Sets the data of the building.
    /// </summary>
    /// <param name="shopItem">The shop item with the data.</param>
    /// <param name="gridPos">The position in the grid.</param>
    public void SetItemData(ItemData shopItem, Vector3 gridPos)
    {
        this.item = shopItem;
        this.ItemName.text = this.item.Name;

        string text = string.Empty;

        // Not allowed in the sector wins over the maximum-reached text, which only shows when
        // Level is -1; in every other case the locked text gets the unlock level put in place of
        // ##Level##.
        if (this.item.IsNotAllowedInSector)
        {
            text = Translation.SP.GetTranslation("BUILDING_PPROHIBITED");
        }
        else if (this.item.Level == -1 && this.item.MaximumInSectorIsReached)
        {
            text = Translation.SP.GetTranslation("BUILDING_MAXIMUM_REACHED");
        }
        else 
        {
            text = Translation.SP.GetTranslation("BUILDING_LOCKED");
            text = text.Replace("##Level##", this.item.Level.ToString());
        }

        this.Level.text = text;

        // The new marker is reset first so a reused card does not keep a marker from earlier data.
        this.NewBG.gameObject.SetActive(false);

        if (this.item.IsNew)
        {
            this.NewBG.gameObject.SetActive(true);
        }

        // Locked cards start on the Karte_s background with the lock icon shown; SetItemBG may
        // replace this sprite later.
        if (this.item.IsLocked)
        {
            this.ItemBG.spriteName = "Karte_s";

            this.LockedIcon.enabled = true;
        }
        else
        {
            this.ItemBG.spriteName = "Karte_n";

            this.LockedIcon.enabled = false;
        }

        // A ResourceId of -1 or less means no resource icon; otherwise the sprite name ends with
        // the id.
        if (this.item.ResourceId > -1)
        {
            this.Resource.gameObject.SetActive(true);
            this.Resource.spriteName = "ressourceIcon_" + this.item.ResourceId;
        }
        else
        {
            this.Resource.gameObject.SetActive(false);
        }
        
        this.gridPos = gridPos;
    }

    /// <summary>
    /// Disables the new marker for the item.
    /// </summary>
    public void DisableNewMarker()
    {
        this.NewBG.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the details.
    /// </summary>
    private void SetDetails()
    {
        ShopWindow.SP.SetBuildingDetail(this.item.ItemId);
    }

    /// <summary>
    /// Unity update function for checking the distance to the grid.
    /// </summary>
    private void Update()
    {
        // The distance is rounded to four decimals so that float jitter at the centre reads as
        // exactly zero.
        double distance = System.Math.Round(Vector3.Distance(this.gridPos, this.gameObject.transform.position), 4);
        float dis = (float)distance;

        // Zero is lifted to 0.01 so 100 / dis below cannot divide by zero.
        if (dis == 0)
        {
            dis = 0.01f;
        }

        // Within 0.4 of the grid position the card scales up and draws above its neighbours; at
        // dis 0.1 the scale is 1.45 x 1.35 and the base depth 1001.
        if (dis < 0.4)
        {
            this.Item.transform.localScale = new Vector3(1.55f - dis, 1.45f - dis, 1f);

            // Each widget keeps its flat depth offset (+1 to +6) on top of 100 / dis, so level
            // text stays over its background and the locked icon over the card.
            this.ItemBG.depth = Mathf.CeilToInt((100 / dis) + 1); 
            this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt((100 / dis) + 1);
            this.ItemName.depth = Mathf.CeilToInt((100 / dis) + 2);
            this.LockedIcon.depth = Mathf.CeilToInt((100 / dis) + 3);
            this.Picture.GetComponent<UISprite>().depth = Mathf.CeilToInt((100 / dis) + 3);
            this.LevelBG.GetComponent<UISprite>().depth = Mathf.CeilToInt((100 / dis) + 5);
            this.Level.depth = Mathf.CeilToInt((100 / dis) + 6);
            this.Resource.depth = Mathf.CeilToInt((100 / dis) + 4);
            this.New.depth = Mathf.CeilToInt((100 / dis) + 4);
            this.NewBG.depth = Mathf.CeilToInt((100 / dis) + 3);

            // Under 0.2 the card counts as centred and sends its details every frame.
            if (dis < 0.2f)
            {
                this.SetDetails();
            }

            // While any popup is open the picture, and with it a 3D preview parented to it, is
            // hidden so it does not draw over the popup; the activeSelf checks avoid toggling it
            // every frame.
            if (PopupManager.Instance.ActivePopups.Count > 0)
            {
                if (this.Picture.activeSelf)
                {
                    this.Picture.SetActive(false);
                }
            }
            else 
            {
                if (!this.Picture.activeSelf)
                {
                    this.Picture.SetActive(true);
                }
            }
        }
        else
        {
            this.Item.transform.localScale = new Vector3(1f, 1f, 1f);

            this.ItemBG.depth = 1;
            this.Shine.GetComponent<UISprite>().depth = 1;
            this.ItemName.depth = 2;
            this.LockedIcon.depth = 3;
            this.Picture.GetComponent<UISprite>().depth = 3;
            this.LevelBG.GetComponent<UISprite>().depth = 5;
            this.Resource.depth = 4;
            this.Level.depth = 6;
            this.New.depth = 4;
            this.NewBG.depth = 3;

            // Cards more than 0.7 away always hide their picture and preview, whatever the popup
            // state.
            if (dis > 0.7f)
            {
                this.Picture.SetActive(false);
            }
            else if (PopupManager.Instance.ActivePopups.Count > 0)
            {
                if (this.Picture.activeSelf)
                {
                    this.Picture.SetActive(false);
                }
            }
            else 
            {
                if (!this.Picture.activeSelf)
                {
                    this.Picture.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Struct for the data.
    /// </summary>
    public struct ItemData
    {
        /// <summary>
        /// Stores the amount of buildings.
        /// </summary>
        public int Count;

        /// <summary>
        /// Stores the flag of the locked state.
        /// </summary>
        public bool IsLocked;

        /// <summary>
        /// Stores whether the is building is allowed in sector.
        /// </summary>
        public bool IsNotAllowedInSector;

        /// <summary>
        /// Stores the item id.
        /// </summary>
        public int ItemId;

        /// <summary>
        /// Stores the type count of the building.
        /// </summary>
        public int Type;

        /// <summary>
        /// Stores the picture of the building.
        /// </summary>
        public string ItemPicture;

        /// <summary>
        /// Stores the level for unlocking the building.
        /// </summary>
        public int Level;

        /// <summary>
        /// Stores whether the maximum number of buildings of a sector is reached.
        /// </summary>
        public bool MaximumInSectorIsReached;

        /// <summary>
        /// Stores the new flag.
        /// </summary>
        public bool IsNew;

        /// <summary>
        /// Stores the name of the building.
        /// </summary>
        public string Name;

        /// <summary>
        /// Stores the resource id.
        /// </summary>
        public int ResourceId;
    }
}
