#pragma warning disable 1591

using System;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// Item managed for enemy sector targets.
/// </summary>
public class EnemyObjectManager : MonoBehaviour
{
    /// <summary>Game object of the inner item content.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Item;

    /// <summary>Background sprite of the item.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ItemBG;

    /// <summary>Highlight sprite shown when the item is clicked.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Shine;

    /// <summary>Label of the item name.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ItemName;

    /// <summary>Label of the item ccontents level.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Level;

    /// <summary>Sprite of the vault league icon.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite League;

    /// <summary>Sprite of the vault level background.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite LevelBG;

    /// <summary>Sprite of the level icon.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite LevelIcon;

    /// <summary>Sprite of the enemy image.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Picture;

    /// <summary>The enemy item data for this item</summary>
    private ItemData item;

    /// <summary>Grid position to get local distance from.</summary>
    private Vector3 gridPos;

    /// <summary>Gets the item id.</summary>
    /// <returns>Id of the item.</returns>
    public string GetId()
    {
        // Throws if SetItemData has not run yet, since item is a struct with a null ItemId until
        // then.
        return this.item.ItemId;
    }

    /// <summary>Sets the enemy sector fight details for this item.</summary>
    public void SetDetails()
    {
        // Every item within 0.2 of the grid centre calls this, so several rows can request details
        // in the same frame while the list scrolls.
        EnemyChoiceWindow.SP.SetEnemyDetail(this.item.ItemId);
    }

    /// <summary>Sets the background image for the row.</summary>
    /// <param Name="clicked">True if clicked row.</param>
    public void SetItemBG(bool clicked)
    {
        // A shielded enemy keeps the "Karte_i" background whether or not the row is clicked; only
        // the shine toggles for it.
        if (clicked)
        {
            this.Shine.gameObject.SetActive(true);

            if (this.item.Shield > 0)
            {
                this.ItemBG.spriteName = "Karte_i";
            }
            else
            {
                this.ItemBG.spriteName = "Karte_s";
            }
        }
        else
        {
            this.Shine.gameObject.SetActive(false);

            if (this.item.Shield > 0)
            {
                this.ItemBG.spriteName = "Karte_i";
            }
            else
            {
                this.ItemBG.spriteName = "Karte_n";
            }
        }
    }

    /// <summary>
    /// Sets the enemy item data.
    /// </summary>
    /// <param Name="enemyItem">Enemy item data.</param>
    /// <param Name="gridPos">Parent grids world position.</param>
    public void SetItemData(ItemData enemyItem, Vector3 gridPos)
    {
        // ItemData is a struct, so this stores a copy; later changes to the caller's value do not
        // reach this row.
        this.item = enemyItem;

        this.ItemName.text = this.item.Name;

        this.Level.text = this.item.Level.ToString();

        this.Picture.spriteName = this.item.Avatar;

        // The league number maps straight to a sprite name, e.g. league 3 gives "League_Icon_3",
        // so each league needs a matching atlas sprite.
        this.League.spriteName = "League_Icon_" + this.item.League;

        // The grid position is captured once here; if the grid moves later, distances in Update
        // are measured from this stale point.
        this.gridPos = gridPos;

        if (this.item.Shield > 0)
        {
            this.LevelBG.spriteName = "preisschild_i";
            this.ItemBG.spriteName = "Karte_i";
        }
        else
        {
            this.LevelBG.spriteName = "preisschild";
            this.ItemBG.spriteName = "Karte_n";
        }

        // Rounding to 4 decimals makes an item resting at the grid centre read exactly 0, which
        // Update relies on for its zero check.
        float localDistance = (float)Math.Round(Vector3.Distance(this.gridPos, base.gameObject.transform.position), 4);

        // Lets the row that starts under the centre fill the details at once, without waiting for
        // the first Update.
        if (localDistance < 0.2f)
        {
            this.SetDetails();
        }
    }

    /// <summary>Update is called once per frame.</summary>
    private void Update()
    {
        float localDistance = (float)Math.Round(Vector3.Distance(this.gridPos, base.gameObject.transform.position), 4);

        // Guards the 100 / distance depth formulas below against division by zero.
        if (localDistance == 0)
        {
            localDistance = 0.01f;
        }

        // Only items within 0.4 of the centre are enlarged and raised; the rest keep base scale
        // and depths 1 to 4.
        if (localDistance < 0.4)
        {
            // Scale grows as the item nears the centre, e.g. distance 0.1 gives (1.45, 1.35, 1)
            // and distance 0.39 gives about (1.16, 1.06, 1).
            this.Item.transform.localScale = new Vector3(1.55f - localDistance, 1.45f - localDistance, 1f);

            // Depth rises sharply near the centre, e.g. distance 0.1 gives 1000 + 1 and the 0.01
            // floor gives 10000 + 1, so the centred item draws above its neighbours. The offsets
            // +1 to +4 keep the same layer order as the resting depths below.
            this.ItemBG.depth = Mathf.CeilToInt(100f / localDistance) + 1;
            this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / localDistance) + 1;
            this.ItemName.depth = Mathf.CeilToInt(100f / localDistance) + 2;
            this.LevelBG.depth = Mathf.CeilToInt(100f / localDistance) + 3;
            this.LevelIcon.depth = Mathf.CeilToInt(100f / localDistance) + 4;
            this.Level.depth = Mathf.CeilToInt(100f / localDistance) + 4;
            this.League.depth = Mathf.CeilToInt(100f / localDistance) + 2;
            this.Picture.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / localDistance) + 2;

            if (localDistance < 0.2f)
            {
                this.SetDetails();
            }
        }
        else
        {
            this.Item.transform.localScale = new Vector3(1f, 1f, 1f);

            this.ItemBG.depth = 1;
            this.Shine.GetComponent<UISprite>().depth = 1;
            this.ItemName.depth = 2;
            this.LevelBG.depth = 3;
            this.LevelIcon.depth = 4;
            this.Level.depth = 4;
            this.League.depth = 2;
            this.Picture.GetComponent<UISprite>().depth = 2;
        }
    }

    /// <summary>
    /// Item data struct
    /// </summary>
    public struct ItemData
    {
        /// <summary>Avatar picture name.</summary>
        public string Avatar;

        /// <summary>Id of the sector.</summary>
        public string ItemId;

        /// <summary>League of the enemy.</summary>
        public int League;

        /// <summary>Level of the enemy.</summary>
        public int Level;

        /// <summary>Name of the enemy.</summary>
        public string Name;

        /// <summary>Shield of the enemy.</summary>
        public int Shield;
    }
}
