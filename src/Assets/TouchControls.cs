/*
 * Turns touch input into PlayerInputEvent calls on mobile platforms and disables itself elsewhere.
 * Update reads the touches once per frame and tracks the gesture in touchState, two positions and
 * two timers. One finger can hold still to spawn units or move buildings, drag to move, or tap to
 * click. Two fingers pinch to zoom. When the finger lifts, touchState decides whether a release, a
 * click or nothing is sent.
 */
namespace Assets
{
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  /// <summary>
  /// Touch controls for mobile usage.
  /// </summary>
  public class TouchControls : MonoBehaviour
  {
    /// <summary>
    /// The rotate sensitivity.
    /// </summary>
    [SuppressMessageAttribute(
      "StyleCop.CSharp.MaintainabilityRules", 
      "SA1401:FieldsMustBePrivate", 
      Justification = "Reviewed.")]
    public float RotateSensitivity;

    /// <summary>
    /// The tap threshold.
    /// </summary>
    [SuppressMessageAttribute(
      "StyleCop.CSharp.MaintainabilityRules", 
      "SA1401:FieldsMustBePrivate", 
      Justification = "Reviewed.")]
    public float TapThreshold;

    /// <summary>
    /// The zoom sensitivity.
    /// </summary>
    [SuppressMessageAttribute(
      "StyleCop.CSharp.MaintainabilityRules", 
      "SA1401:FieldsMustBePrivate", 
      Justification = "Reviewed.")]
    public float ZoomSensitivity;

    /// <summary>
    /// The distance on last frame.
    /// </summary>
    private float distanceLastFrame;

    /// <summary>
    /// The last position.
    /// </summary>
    private Vector2 lastPosition;

    /// <summary>
    /// The last position.
    /// </summary>
    private Vector2 beforLastPosition;

    /// <summary>
    /// The move timer.
    /// </summary>
    private float moveTimer;

    /// <summary>
    /// The timer.
    /// </summary>
    private float timer;

    /// <summary>
    /// The touch state.
    /// </summary>
    private TouchState touchState = TouchState.None;

    /// <summary>
    /// Touch states
    /// </summary>
    private enum TouchState
    {
      Move = 0, 
      Zoom = 1, 
      SpawnUnit = 2, 
      /// <summary>
      /// click marks a touch that has begun but has not yet dragged or held long enough; None is
      /// the idle state.
      /// </summary>
      click = 3, 
      MoveBuilding = 4, 
      None = 5
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
      // A disabled component gets no Update calls, so no touch events are sent on other platforms.
      if (!Application.isMobilePlatform)
      {
        this.enabled = false;
      }
    }

    /// <summary>
    /// Gets the angle between two positions in degree.
    /// </summary>
    /// <returns>
    /// The angle.
    /// </returns>
    /// <param name="pos1">
    /// First position.
    /// </param>
    /// <param name="pos2">
    /// Second position.
    /// </param>
    private float GetAngle(Vector2 pos1, Vector2 pos2)
    {
      var diffPos = pos1 - pos2;
      // Atan2 gives -180 to 180 degrees, so adding 180 maps the result into 0 to 360. Example:
      // pos1 (0,0) and pos2 (1,0) give 180 + 180 = 360.
      return Mathf.Atan2(diffPos.y, diffPos.x) * 180 / Mathf.PI + 180;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
      if (Input.touchCount == 1)
      {
        // Unit spawning check
        if (Input.GetTouch(0).phase == TouchPhase.Stationary)
        {
          // During an active fight or base test a long hold spawns a unit; otherwise it moves a
          // building. The timer restarts after each trigger, so a held finger repeats: with
          // TapThreshold 0.5, a 1.6 second hold fires about three times. The new state stops the
          // lift from also sending a click.
          if (Fight.SP.FightInformation.Active || Fight.SP.IsBaseTest)
          {
            this.timer += Time.deltaTime;

            if (this.timer > this.TapThreshold)
            {
              PlayerInputEvent.PerformSpawnUnit(Input.GetTouch(0).position);
              this.touchState = TouchState.SpawnUnit;
              this.timer = 0;
            }
          }
          else
          {
            this.timer += Time.deltaTime;

            if (this.timer > this.TapThreshold)
            {
              PlayerInputEvent.PerformMoveBuilding(Input.GetTouch(0).position);
              this.touchState = TouchState.MoveBuilding;
              this.timer = 0;
            }
          }
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Moved)
        {
          // moveTimer is cleared only when a touch begins or a move is released. After the first
          // 0.1 seconds of dragging, every Moved frame sends a move using the previous sample, one
          // step behind the finger.
          this.moveTimer += Time.deltaTime;
          if (this.moveTimer > 0.1f)
          {
            this.beforLastPosition = this.lastPosition;
            this.lastPosition = Input.GetTouch(0).position;
            PlayerInputEvent.PerformMove(this.beforLastPosition);
            this.touchState = TouchState.Move;
            this.timer = 0;
          }
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
          // Stops any automatic camera movement and treats the new touch as a possible click.
          CameraController.Instance.ResetAutoMovement();
          this.lastPosition = Input.GetTouch(0).position;
          this.touchState = TouchState.click;
          this.moveTimer = 0;
          this.timer = 0;
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Ended)
        {
          // A lift after SpawnUnit or MoveBuilding sends nothing.
          if (this.touchState == TouchState.Move)
          {
            PlayerInputEvent.PerformRelease(this.lastPosition);
            this.timer = 0;
            this.moveTimer = 0;
          }
          else if (this.touchState == TouchState.click)
          {
            PlayerInputEvent.PerformClick(this.lastPosition);
            this.timer = 0;
          }

          this.touchState = TouchState.None;
        }
      }
      else if (Input.touchCount == 2)
      {
        if (Input.GetTouch(0).phase == TouchPhase.Began 
          || Input.GetTouch(1).phase == TouchPhase.Began)
        {
          // Setting None when a second finger touches down keeps the one-finger gesture from later
          // sending a click or release. The start distance becomes the zoom baseline.
          this.touchState = TouchState.None;
          this.distanceLastFrame = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Ended 
          || Input.GetTouch(1).phase == TouchPhase.Ended)
        {
          PlayerInputEvent.PerformRelease(Input.GetTouch(0).position);
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Moved 
          || Input.GetTouch(1).phase == TouchPhase.Moved)
        {
          var distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
          this.touchState = TouchState.Zoom;
          // Changes of 0.5 pixels or less are ignored and the baseline is kept, so small changes
          // add up until they pass. Example: baseline 200, now 230, ZoomSensitivity 2 gives (230 -
          // 200) * 0.1 * 2 = 6, so spreading the fingers gives a positive factor.
          if (Mathf.Abs(this.distanceLastFrame - distance) > 0.5f)
          {
            PlayerInputEvent.PerformZoom((distance - this.distanceLastFrame) * 0.1f * this.ZoomSensitivity);
            this.distanceLastFrame = distance;
          }
        }
      }
      else
      {
        // With no touches, or more than two, a gesture whose Ended frame was not handled is closed
        // here. The state then becomes None, so later frames do nothing.
        if (this.touchState == TouchState.Move)
        {
          PlayerInputEvent.PerformRelease(this.beforLastPosition);
          this.timer = 0;
          this.moveTimer = 0;
        }
        else if (this.touchState == TouchState.click)
        {
          PlayerInputEvent.PerformClick(this.lastPosition);
          this.timer = 0;
        }

        this.touchState = TouchState.None;
      }
    }
  }
}
