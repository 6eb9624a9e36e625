using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Set all content for territory item
/// </summary>
public class TerritoryItemManager : MonoBehaviour
{
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UISprite Picture;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public string PictureActive;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public string PictureFightActive;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public string PictureFightInactive;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public string PictureInactive;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public string PictureNotAvailibleActice;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public string PictureNotAvailibleInactice;

    /// <summary>
    /// Empty until SetData is called. SectorOverviewWindow matches it against the keys of the
    /// current map's territories.
    /// </summary>
    private string id = string.Empty;

    /// <summary>
    /// Return territory id
    /// </summary>
    /// <returns>Territory id</returns>
    public string GetId()
    {
        return this.id;
    }

    /// <summary>
    /// Set item not availible active
    /// </summary>
    public void SetActiveNotAvailiblePicture()
    {
        // Each picture method only swaps the sprite name. No state is kept, so the last call wins.
        this.Picture.spriteName = this.PictureNotAvailibleActice;
    }

    /// <summary>
    /// Click event for select territory item
    /// </summary>
    public void OnClickSelectTerritory()
    {
        // Passes this item's id to the window. Clicking the item that is already selected does
        // nothing.
        SectorOverviewWindow.SP.SetCurrentTerritory(this.id);
    }

    /// <summary>
    /// Set picture active
    /// </summary>
    public void SetActivePicture()
    {
        this.Picture.spriteName = this.PictureActive;
    }

    /// <summary>
    /// Set territory id
    /// </summary>
    /// <param name="itemId">Territory id</param>
    public void SetData(string itemId)
    {
        // Called once after instantiation with the territory's dictionary key. The same key is
        // used in the object's name.
        this.id = itemId;
    }

    /// <summary>
    /// Set item fight active
    /// </summary>
    public void SetFightActivePicture()
    {
        // Fight sprites mark the territory that is next. The active variant means it is also the
        // selection.
        this.Picture.spriteName = this.PictureFightActive;
    }

    /// <summary>
    /// Set item fight inactive
    /// </summary>
    public void SetFightInactivePicture()
    {
        this.Picture.spriteName = this.PictureFightInactive;
    }

    /// <summary>
    /// Set item not availible inactive
    /// </summary>
    public void SetInactiveNotAvailiblePicture()
    {
        // The inactive variants are used for every item that is not the current selection.
        this.Picture.spriteName = this.PictureNotAvailibleInactice;
    }

    /// <summary>
    /// Set picture inactive
    /// </summary>
    public void SetInactivePicture()
    {
        this.Picture.spriteName = this.PictureInactive;
    }
}
