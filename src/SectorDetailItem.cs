/*
 * A row in the sector list that shows a sector's name and type and, when clicked, starts that
 * sector by its stored id.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary> A sector detail item. </summary>
public class SectorDetailItem : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UILabel SectorName;
    private string sectorId;

    public void SetsectorDetails(string id, string name, string type)
    {
        this.SectorName.text = name + " (" + type + ")";
        this.sectorId = id;
    }

    public void OnClickLoadSector()
    {
        // Clears the whole list, this row included. Destroy waits until the end of the frame, so
        // the request below can still read sectorId.
        SectorList.SP.DeleteItems();
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        NetworkFunctionsMap.SP.StartSimulationRequest(this.sectorId);
    }
}
