/*
 * Fills a grid with one clickable row for each entry of Sector.SP.SectorOverview and removes the
 * rows on request. Awake sets SP and creates the row list, so Init and DeleteItems must not run
 * before Awake. Each row keeps its sector's id, and clicking a row calls DeleteItems here before
 * the sector starts.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary> A sector list. </summary>
public class SectorList : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public static SectorList SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject SectorDetailItem;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public Transform SectorGrid;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UIScrollView SectorScrollview;

    /// <summary>
    /// Created in Awake. Init adds to it without clearing, so only DeleteItems empties it.
    /// </summary>
    private List<GameObject> sectorItems;

    public void DeleteItems()
    {
        for (int i = 0; i < this.sectorItems.Count; i++)
        {
            Destroy(this.sectorItems[i].gameObject);
        }

        this.sectorItems.Clear();
    }

    public void Init()
    {
        for (int i = 0; i < Sector.SP.SectorOverview.Count; i++)
        {
            GameObject newSectorItem = Instantiate(this.SectorDetailItem, new Vector3(), new Quaternion()) as GameObject;
            newSectorItem.transform.parent = this.SectorGrid;
            newSectorItem.transform.localScale = new Vector3(1f, 1f, 1f);
            newSectorItem.transform.localPosition = new Vector3(0f, 0f, 0f);
            string type = string.Empty;
            // IsStep chooses the type label, "Step" when true and "Sektor" otherwise, so a sector
            // named Alpha reads "Alpha (Step)".
            if (Sector.SP.SectorOverview[i].IsStep)
            {
                type = "Step";
            }
            else
            {
                type = "Sektor";
            }

            newSectorItem.GetComponent<SectorDetailItem>().SetsectorDetails(Sector.SP.SectorOverview[i].Id, Sector.SP.SectorOverview[i].Name, type);
            // For example, id 12 gives the name sectorItem_12.
            newSectorItem.name = "sectorItem_" + Sector.SP.SectorOverview[i].Id;
            this.sectorItems.Add(newSectorItem);
        }

        this.SectorGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    public void OnClickClose()
    {
        // While CurrentSector.Id is empty the list stays open; any other id switches to the
        // in-game state.
        if (!Sector.SP.CurrentSector.Id.Equals(string.Empty))
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        }
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        this.sectorItems = new List<GameObject>();
    }
}
