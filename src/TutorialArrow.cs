using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Defines the <see cref="TutorialArrow" />.
/// </summary>
public class TutorialArrow : MonoBehaviour
{
    #region public variables

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform Arrow;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public TweenPosition SliderAnimation;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SliderThumb;

    #endregion

    #region private variables

    private Transform buildingObject;
    private string buildingId = string.Empty;
    private Vector2 positionChange;
    private bool updatePosition;

    #endregion
    #region public methods

    /// <summary>
    /// Create arrow, they have floating animation.
    /// Sets position and rotation.
    /// </summary>
    /// <param name="parentObject">Parent object.</param>
    /// <param name="position">Position.</param>
    public void Init(bool update, Transform parentObject, Vector3 position, string buildingId)
    {
        // buildingId is kept so LateUpdate can find a replacement when buildingObject stops
        // resolving.
        this.buildingObject = parentObject;
        this.buildingId = buildingId;
        this.updatePosition = update;
        // get position change, because created arrows by update position has offset
        this.positionChange = new Vector2(position.x, position.y);
        // When update is false, position is applied once as a local position. Otherwise x and y
        // become an offset: (2, 3, 0) makes the arrow follow building x − 2, z − 3.
        if (!update)
        {
            this.Arrow.localPosition = position;
        }
    }

    /// <summary>
    /// Set slider arrow animation state.
    /// </summary>
    /// <param name="state"> Arrow animation state. </param>
    public void SetArrowSliderAnimation(bool state)
    {
        // The thumb's visibility follows state, and the tween restarts from its beginning either
        // way.
        this.SliderThumb.SetActive(state);
        this.SliderAnimation.ResetToBeginning();
        if (state)
        {
            this.SliderAnimation.PlayForward();
        }
        else
        {
            // Disabling the tween after the reset leaves it at its first frame.
            this.SliderAnimation.enabled = false;
        }
    }

    #endregion

    #region private methods

    /// <summary>
    /// On update keep arrows on specific building.
    /// </summary>
    private void LateUpdate()
    {
        // use try, because some scene objects are null during initialization
        try
        {
            // arrow pointing on specific building
            if (this.buildingObject.GetComponent<AbstractBuilding>() != null)
            {
                // The arrow is only ever activated here, never hidden.
                if (!this.Arrow.gameObject.activeSelf)
                {
                    this.Arrow.gameObject.SetActive(true);
                }

                // set position only when object can change it
                if (this.updatePosition)
                {
                    // The world point goes to the screen through the main camera, then to UI world
                    // space through the UI camera, so the arrow sits over the building.
                    Vector2 position = Camera.main.WorldToScreenPoint(new Vector3(
                              this.buildingObject.position.x - this.positionChange.x,
                              this.buildingObject.position.y,
                              this.buildingObject.position.z - this.positionChange.y));
                    // The scale is reset to 1 every frame.
                    this.transform.localScale = new Vector3(1, 1, 1);
                    this.transform.position = UICamera.currentCamera.ScreenToWorldPoint(position);
                }
            }
            else
            {
                // This places the arrow the same way as above, but without activating it.
                if (this.updatePosition)
                {
                    // set position only when object can change it
                    Vector2 position = Camera.main.WorldToScreenPoint(new Vector3(
                                this.buildingObject.position.x - this.positionChange.x,
                                this.buildingObject.position.y,
                                this.buildingObject.position.z - this.positionChange.y));
                    this.transform.localScale = new Vector3(1, 1, 1);
                    this.transform.position = UICamera.currentCamera.ScreenToWorldPoint(position);
                }
            }
        }
        catch
        {
            // set reference to the new object
            if (Building.SP.SectorBuildings.ContainsKey(this.buildingId))
            {
                // Reached when the building or a camera is null or destroyed. If buildingId isn't
                // in SectorBuildings, the target stays the same and the next frame lands here
                // again.
                this.buildingObject = Building.SP.SectorBuildings[this.buildingId].Building;
            }
        }
    }
    #endregion
}
