/*
 * Shows the storage window: a limit line with the current and maximum stored amounts, and one row
 * per stored resource. Five raw resource types go to one grid and all other types to a production
 * grid. Init builds the rows through UpdateInfo, then reveals the content and hides the building
 * window's loader. OnDisable destroys the rows. The instance is published through SetInstance
 * rather than Awake, so SetInstance must be called before SP is used.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("StyleCop.CSharp.MaintainabilityRules",
    "SA1401:FieldsMustBePrivate",
    Justification = "Reviewed.")]

public class StorageOverview : MonoBehaviour
{
    //Properties
    #region Instance

    /// <summary>
    /// the static StorageOverview instance
    /// </summary>
    public static StorageOverview SP;
    #endregion

    public GameObject ContentObject;
    public UIGrid ProductionGrid;
    public UIGrid ResourceGrid;
    public GameObject RessourcePrefab;
    public UILabel StorageLimit;
    /// <summary>
    /// Every row created by SetResource, kept so that OnDisable can destroy them.
    /// </summary>
    private List<GameObject> resources = new List<GameObject>();

    private string labelText = string.Empty;

    /// <summary>
    /// Inits the storage overview
    /// </summary>
    public void Init()
    {
        // The content stays hidden while rows are created and is shown below, when the loader is
        // hidden.
        ContentObject.SetActive(false);

        UpdateInfo();

        if (!ContentObject.activeSelf)
        {
            BuildingOverviewWindow.SP.LoaderBG.SetActive(false);
            ContentObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the static instance
    /// </summary>
    public void SetInstance()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Updates all Informations.
    /// </summary>
    public void UpdateInfo()
    {
        labelText = Translation.SP.GetTranslation("STORAGE_LIMIT");
        labelText = labelText.Replace("##Amount##", Storage.SP.CurrentAmount.ToString("n0", Player.SP.Culture_Info));
        labelText = labelText.Replace("##MaxAmount##", Storage.SP.MaxAmount.ToString("n0", Player.SP.Culture_Info));

        StorageLimit.text = labelText;

        foreach (KeyValuePair<GameResources.RessourceTyp, Storage.StorageData> kvp in Storage.SP.StorageResources)
        {
            // Oil, hydrogen, mineral, water and iron ore go to the resource grid; every other type
            // goes to the production grid.
            if (kvp.Key == GameResources.RessourceTyp.oil || kvp.Key == GameResources.RessourceTyp.hydrogen || kvp.Key == GameResources.RessourceTyp.mineral || kvp.Key == GameResources.RessourceTyp.water || kvp.Key == GameResources.RessourceTyp.ironOre)
            {
                SetResource(kvp.Key, kvp.Value.Amount, "ressourceIcon_" + (int)kvp.Key, true);
            }
            else
            {
                SetResource(kvp.Key, kvp.Value.Amount, "ressourceIcon_" + (int)kvp.Key, false);
            }
        }

        // Rows are added without layout; repositionNow makes each UIGrid arrange its children.
        ResourceGrid.repositionNow = true;
        ProductionGrid.repositionNow = true;
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        // UpdateInfo adds rows without removing old ones, so destroying them here lets the next
        // Init start from empty grids.
        if (resources.Count > 0)
        {
            resources.ForEach(delegate(GameObject obj)
            {
                Destroy(obj);
            });

            resources.Clear();
        }

        ResourceGrid.repositionNow = true;
        ProductionGrid.repositionNow = true;
    }

    /// <summary>
    /// Sets the resource.
    /// </summary>
    /// <param name="resourceId">The resource id.</param>
    /// <param name="amount">The amount.</param>
    private void SetResource(GameResources.RessourceTyp resourceId, int amount, string icon, bool isResource)
    {
        // The row is created at the origin and then parented. Its localScale is reset afterwards
        // because assigning a parent keeps the world scale.
        GameObject resourceRow = (GameObject)Instantiate(RessourcePrefab, new Vector3(), new Quaternion());

        if (isResource)
        {
            resourceRow.transform.parent = ResourceGrid.transform;
        }
        else
        {
            resourceRow.transform.parent = ProductionGrid.transform;
        }

        resourceRow.transform.localScale = new Vector3(1, 1, 1);
        resourceRow.GetComponent<StorageResourceChildren>().SetResourceData(resourceId, amount, icon);
        // The name carries the row's position in the list, e.g. resource_0 for the first row.
        resourceRow.name = "resource_" + resources.Count;
        resources.Add(resourceRow);
    }
}
