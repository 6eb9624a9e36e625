namespace Assets
{
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  /// <summary>
  /// Calls Input calls from device based inputs.
  /// </summary>
  public class PlayerInputEvent
  {
    /// <summary>
    /// The move camera.
    /// </summary>
    private static bool moveCamera = false;

    /// <summary>
    /// The click action delegate.
    /// </summary>
    public delegate void ClickAction(Vector3 pos);

    /// <summary>
    /// Zoom action delegate.
    /// </summary>
    public delegate void ZoomAction(float factor);

    /// <summary>
    /// The click action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static event ClickAction Click;

    /// <summary>
    /// The mouse click action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static event ClickAction MouseRotate;

    /// <summary>
    /// The move action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static event ClickAction Move;

    /// <summary>
    /// The move building action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static event ClickAction MoveBuilding;

    /// <summary>
    /// The release action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static event ClickAction Release;

    /// <summary>
    /// The spawn unit action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static event ClickAction SpawnUnit;

    /// <summary>
    /// The mobile rotate action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static event ZoomAction TouchRotate;

    /// <summary>
    /// The zoom action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static event ZoomAction Zoom;

    /// <summary>
    /// Adds the click event.
    /// </summary>
    public static void AddClickEvent()
    {
      // Removing before adding keeps ClickController.SP.Click subscribed only once, so calling
      // this again never makes one tap fire the handler twice.
      if (Click != null)
      {
        Click -= ClickController.SP.Click;
      }

      Click += ClickController.SP.Click;
    }

    /// <summary>
    /// Adds the move building event.
    /// </summary>
    public static void AddMoveBuildingEvent()
    {
      // Removing before adding keeps the building handler subscribed only once across repeated
      // calls.
      if (MoveBuilding != null)
      {
        MoveBuilding -= ClickController.SP.MoveBuilding;
      }

      MoveBuilding += ClickController.SP.MoveBuilding;
    }

    /// <summary>
    /// Adds the spawn event.
    /// </summary>
    public static void AddSpawnEvent()
    {
      // Removing before adding keeps the spawn handler subscribed only once across repeated calls.
      if (SpawnUnit != null)
      {
        SpawnUnit -= ClickController.SP.SpawnUnit;
      }

      SpawnUnit += ClickController.SP.SpawnUnit;
    }

    /// <summary>
    /// Performs the click.
    /// </summary>
    /// <param name="pos">The position.</param>
    public static void PerformClick(Vector3 pos)
    {
      if (Click != null)
      {
        // The camera mouse position is reset only when a click handler exists.
        Click(pos);

        // Reset camera movement
        CameraController.Instance.ResetMousePosition();
      }
    }

    /// <summary>
    /// Performs the move.
    /// </summary>
    /// <param name="pos">The position.</param>
    public static void PerformMove(Vector3 pos)
    {
      // While the landing place is shown, a drag either drops units or moves the camera. Otherwise
      // it always moves the camera.
      if (FightingCharacterController.SP.UnitLandingPlace.activeSelf)
      {
        // Once a drag point misses the LandingPlace layer, moveCamera stays true until
        // PerformRelease. Later points of the same drag move the camera even if they are back over
        // the landing place.
        if (!moveCamera)
        {
          RaycastHit hit;
          Ray ray = Camera.main.ScreenPointToRay(pos);
          // The mask 1 << layer index limits the ray to colliders on the LandingPlace layer.
          if (!Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("LandingPlace")))
          {
            moveCamera = true;
          }
        }

        if (!moveCamera)
        {
          RaycastHit hit;
          Ray ray = Camera.main.ScreenPointToRay(pos);
          // The hit must also pass IsRayCastHitValid, so a drag over UI or outside the sector
          // drops nothing.
          if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("LandingPlace")) && IsRayCastHitValid(hit))
          {
            if (SpawnUnit != null)
            {
              SpawnUnit(hit.point);
            }
          }
        }
        else
        {
          if (Move != null)
          {
            Move(pos);
          }
        }
      }
      else
      {
        if (Move != null)
        {
          Move(pos);
        }
      }
    }

    /// <summary>
    /// Performs the move building.
    /// </summary>
    /// <param name="pos">The position.</param>
    public static void PerformMoveBuilding(Vector3 pos)
    {
      if (MoveBuilding != null)
      {
        MoveBuilding(pos);

        // Reset camera movement
        CameraController.Instance.ResetMousePosition();
      }
    }

    /// <summary>
    /// Performs the release.
    /// </summary>
    /// <param name="pos">The position.</param>
    public static void PerformRelease(Vector3 pos)
    {
      // Clearing the latch lets the next drag decide again between dropping units and moving the
      // camera.
      moveCamera = false;

      if (Release != null)
      {
        Release(pos);
      }
    }

    /// <summary>
    /// Performs the rotate.
    /// </summary>
    /// <param name="pos">The move delta.</param>
    public static void PerformRotate(Vector3 pos)
    {
      if (MouseRotate != null)
      {
        MouseRotate(pos);
      }
    }

    /// <summary>
    /// Performs the rotate.
    /// </summary>
    /// <param name="factor">The factor.</param>
    public static void PerformRotate(float factor)
    {
      if (TouchRotate != null)
      {
        TouchRotate(factor);
      }
    }

    /// <summary>
    /// Performs the spawn unit.
    /// </summary>
    /// <param name="pos">The position.</param>
    public static void PerformSpawnUnit(Vector3 pos)
    {
      RaycastHit hit;
      // The camera mouse position is reset even when no unit is dropped.
      if (FightingCharacterController.SP.UnitLandingPlace.activeSelf)
      {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("LandingPlace")) && IsRayCastHitValid(hit))
        {
          if (SpawnUnit != null)
          {
            SpawnUnit(hit.point);
          }
        }
      }

      // Reset camera movement
      CameraController.Instance.ResetMousePosition();
    }

    /// <summary>
    /// Performs the zoom.
    /// </summary>
    /// <param name="factor">The factor.</param>
    public static void PerformZoom(float factor)
    {
      if (Zoom != null)
      {
        Zoom(factor);
      }
    }

    /// <summary>
    /// Determines whether ray cast hit on valid position.
    /// </summary>
    /// <returns>Valid or not.</returns>
    /// <param name="hit">Ray cast hit.</param>
    private static bool IsRayCastHitValid(RaycastHit hit)
    {
      // A hit counts only in the inGame menu state while NGUI's hovered object is the UI root,
      // meaning no widget is under the pointer.
      if (MenuController.SP.GetState() == MenuController.MenuStates.inGame &&
        UICamera.hoveredObject.name.Equals("UI Root (2D)"))
      {
        // Bounds are half-open: with a sector width of 40, x from 0 up to but excluding 40 is
        // accepted.
        if (hit.point.x >= 0 && hit.point.x < Sector.SP.SectorRect.width)
        {
          if (hit.point.z >= 0 && hit.point.z < Sector.SP.SectorRect.height)
          {
            return true;
          }
        }
      }

      return false;
    }
  }
}
