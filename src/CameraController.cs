using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Random = UnityEngine.Random;
using Assets;
/// <summary>
/// Camera controller.
/// </summary>
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Instance of the static class.
    /// </summary>
   [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static CameraController Instance = null;

    /// <summary>
    /// Gets a value indicating whether the camer is in action, not static
    /// and moving.
    /// </summary>
    public bool InAction
    {
        get { return this.inAction; }
    }

    /// <summary>
    /// The camera's area in which it is allowed to move
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Vector2 MoveArea;

    /// <summary>
    /// The movement sensitivity
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float MoveSensitivity;

    /// <summary>
    /// The camera range checker
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RayCastCheck;

    /// <summary>
    /// The camera's maximum zoom value
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float ZoomMax;

    /// <summary>
    /// The camera's minimum zoom value
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float ZoomMin;

    /// <summary>
    /// The zoom sensitivity.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float ZoomSensitivity;

    /// <summary>
    /// The remaining steps of the automatic movement
    /// </summary>
    private int autoMoveCount;

    /// <summary>
    /// The auto movement speed.
    /// </summary>
    private float autoMoveSpeed;

    /// <summary>
    /// The auto movement target.
    /// </summary>
    private Vector3 autoMoveTarget;

    /// <summary>
    /// The current camera rotation
    /// </summary>
    private Vector3 currentRotation;

    /// <summary>
    /// Wheter the camera is inAction or not, in use for several click events in HUD
    /// </summary>
    private bool inAction;

    /// <summary>
    /// Wheter the camera is active or not
    /// </summary>
    private bool isActive;

    /// <summary>
    /// Wheter the camera is moving or not
    /// </summary>
    private bool isMoving;

    /// <summary>
    /// The last camera position
    /// </summary>
    private Vector3 lastPos;

    /// <summary>
    /// The current mouse position
    /// </summary>
    private Vector3 mousePosition;

    /// <summary>
    /// The move counter used for flexxed movement.
    /// </summary>
    private int moveCounter;

    /// <summary>
    /// The move factor used for flexxed movement.
    /// </summary>
    private Vector3 moveFactor;

    /// <summary>
    /// Wheter the camera has the flexxed movement turned.
    /// </summary>
    private bool moveFlex;

    /// <summary>
    /// The shake camera time.
    /// </summary>
    private float shakeTime;

    /// <summary>
    /// Centers the camera on the specified position.
    /// </summary>
    /// <param name="pos">Position on the floor for the new center.</param>
    /// <param name="speed">Auto movement speed factor.</param>
    public void CenterCamera(Vector3 pos, float speed = 0.1f)
    {
        RaycastHit hit;
        // The ray is cast along the camera's own view, so hit.point is the floor point now at the
        // screen centre; the move target is the offset from there to pos.
        if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit))
        {
            this.lastPos = this.transform.position;
            // The (-1,-1,-1) sentinel means no drag is under way, so the next Move only records a
            // start point and does not jump.
            this.mousePosition = new Vector3(-1, -1, -1);
            // Only x and z are offset, so auto-centring never changes the zoom height.
            this.autoMoveTarget = new Vector3(
                pos.x - hit.point.x,
                0.0f,
                pos.z - hit.point.z);
            // Steps times speed adds up to at least the full offset. With speed 0.1 that is 10
            // steps of a tenth each; with 0.3 it is 4 steps, overshooting to 1.2 of the offset.
            this.autoMoveCount = Mathf.CeilToInt(1.0f / speed);
            this.autoMoveSpeed = speed;
        }
    }

    /// <summary>
    /// Resets the current mouse position
    /// </summary>
    public void ResetMousePosition()
    {
        this.mousePosition = new Vector3(-1, -1, -1);
        this.isMoving = false;
        this.moveFlex = false;
    }

    /// <summary>
    /// Sets the camera's movement state:
    /// true = free movement
    /// false = no movement
    /// </summary>
    /// <param name="active">Movement state</param>
    public void SetActive(bool active)
    {
        if (this.isActive != active)
        {
            this.isActive = active;

            if (this.isActive)
            {
                PlayerInputEvent.Move += this.Move;
                PlayerInputEvent.Zoom += this.Zoom;
            }
            else
            {
                // Ending any drag before unsubscribing keeps inAction from staying true once input
                // stops reaching this camera.
                this.isMoving = false;
                this.Release(new Vector3(-1, -1, -1));
                PlayerInputEvent.Move -= this.Move;
                PlayerInputEvent.Zoom -= this.Zoom;
            }
        }
    }

    /// <summary>
    /// Resets the auto movement of the camera
    /// </summary>
    public void ResetAutoMovement()
    {
        if (this.moveFlex)
        {
            RaycastHit checkHit;
            int mask = 1 << LayerMask.NameToLayer("CameraMovement");

            // This is the same stop test as the fling branch of Update: end when RayCastCheck
            // leaves the CameraMovement area or after more than 12 frames.
            if (!Physics.Raycast(this.RayCastCheck.transform.position, this.RayCastCheck.transform.forward, out checkHit, Mathf.Infinity, mask) || this.moveCounter > 12)
            {
                // lastPos is only refreshed for flings stopped within 6 frames, so a later
                // CheckForMoveArea snaps back to a position from before the fling.
                if (this.moveCounter < 6)
                {
                    this.lastPos = this.transform.position;
                }
            }

            this.moveFlex = false;
            this.isMoving = false;
            this.moveCounter = 0;
            this.moveFactor = new Vector3(-1, -1, -1);
            this.inAction = false;
            this.mousePosition = new Vector3(-1, -1, -1);
        }
    }

    /// <summary>
    /// Shakes the camera.
    /// </summary>
    public void ShakeCamera()
    {
        this.currentRotation = this.transform.eulerAngles;
        this.shakeTime = 2.0f;
        this.isMoving = false;
        this.moveFlex = false;
    }

    /// <summary>
    /// Unity awake method.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        this.mousePosition = new Vector3(-1, -1, -1);
        // Release is subscribed here and not in SetActive, so it keeps firing while the camera is
        // inactive.
        PlayerInputEvent.Release += this.Release;

        this.SetActive(true);
    }

    /// <summary>
    /// Checks if the raycast hits a moveable area
    /// </summary>
    private void CheckForMoveArea()
    {
        RaycastHit checkHit;
        int mask = 1 << LayerMask.NameToLayer("CameraMovement");

        // If RayCastCheck no longer sees the CameraMovement layer, the camera returns to the last
        // position that did. The move area is fixed by colliders, not by MoveArea.
        if (!Physics.Raycast(this.RayCastCheck.transform.position, this.RayCastCheck.transform.forward, out checkHit, Mathf.Infinity, mask))
        {
            this.transform.position = this.lastPos;
        }
        else
        {
            this.lastPos = this.transform.position;
        }
    }

    /// <summary>
    /// Returns the current movement speed based on y (zoom).
    /// </summary>
    /// <returns>Speed for moveFactor</returns>
    private float GetMoveSpeed()
    {
        // The speed is negative across the usual zoom range, which flips the drag so the ground
        // follows the finger. It grows in size with height and shrinks on higher-dpi screens. For
        // example, with y=20, ZoomMin=10, ZoomMax=40, the base is (10-10)/60-1 = -1.
        float speed = ((this.transform.position.y / 2) - this.ZoomMin) / (this.ZoomMax * 1.5f) - 1.0f;
        speed *= this.MoveSensitivity / (Screen.dpi * 0.004f);
        return speed;
    }

    /// <summary>
    /// Moves the camera by the specified position.
    /// </summary>
    /// <param name="pos">Position for the camera . </param>
    private void Move(Vector3 pos)
    {
        // A manual drag is ignored while auto-centring runs.
        if (this.autoMoveCount == 0)
        {
            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
            if (!playerData.Tutorial.IsTutorial)
            {
                // Drags only count over the bare UI root in the inGame state with no popups. The
                // first event after a reset just stores the start position.
                if (this.mousePosition != new Vector3(-1, -1, -1) && UICamera.hoveredObject.name.Equals("UI Root (2D)") && MenuController.SP.GetState() == MenuController.MenuStates.inGame && PopupManager.Instance.ActivePopups.Count == 0)
                {
                    this.inAction = true;
                    isMoving = true;
                    // Screen x and y deltas are mapped onto local x and z.
                    this.transform.Translate((pos.x - this.mousePosition.x) * this.GetMoveSpeed(), 0, (pos.y - this.mousePosition.y) * this.GetMoveSpeed());
                    // The screen position of the latest drag is kept in x and z so Release can
                    // turn it into fling momentum.
                    this.moveFactor = new Vector3(pos.x, 0, pos.y);
                    this.CheckForMoveArea();
                }

                this.mousePosition = pos;
            }
        }
    }

    /// <summary>
    /// Disables the events.
    /// </summary>
    private void OnDestroy()
    {
        this.SetActive(false);
        PlayerInputEvent.Release -= this.Release;
    }

    /// <summary>
    /// Releases the specified position.
    /// </summary>
    /// <param name="pos">Position.</param>
    private void Release(Vector3 pos)
    {
        // Fling momentum is only used on mobile. Elsewhere a release simply ends the drag.
        if (this.isMoving && Application.isMobilePlatform)
        {
            this.lastPos = this.transform.position;

            // Release position minus the last drag position, scaled by height: a 50px delta at
            // y=20 gives 50*0.08 = 4.
            this.moveFactor = new Vector3(
                (pos.x - this.moveFactor.x) * (0.004f * this.transform.position.y),
                0,
                (pos.y - this.moveFactor.z) * (0.004f * this.transform.position.y));

            this.moveCounter = 0;
            this.moveFlex = true;
        }
        else
        {
            this.inAction = false;
            this.mousePosition = new Vector3(-1, -1, -1);
        }
    }

    /// <summary>
    /// Unity Update.
    /// </summary>
    private void Update()
    {
        // Move the camera if triggered
        if (this.autoMoveCount > 0)
        {
            RaycastHit checkHit;
            int mask = 1 << LayerMask.NameToLayer("CameraMovement");

            // Auto-centring stops at once, and steps back, as soon as it would leave the move
            // area.
            if (!Physics.Raycast(this.RayCastCheck.transform.position, this.RayCastCheck.transform.forward, out checkHit, Mathf.Infinity, mask))
            {
                this.transform.position = this.lastPos;
                this.autoMoveCount = 0;
            }
            else
            {
                this.lastPos = this.transform.position;
                // lastPos is saved before the step so a step that leaves the area can be undone
                // next frame.
                this.transform.position += this.autoMoveTarget * this.autoMoveSpeed;
                this.autoMoveCount--;
            }
        }

        if (this.shakeTime > 0)
        {
            this.shakeTime -= Time.deltaTime;
            // Clamping to zero makes the last offset exactly zero, so the rotation lands back on
            // currentRotation.
            if (this.shakeTime < 0.0f)
            {
                this.shakeTime = 0.0f;
            }

            // Each axis gets an offset from -0.1 to -0.075 times the remaining time, so the shake
            // fades out over the 2 seconds.
            this.transform.eulerAngles = this.currentRotation + new Vector3(
                -0.1f + (Random.value * 0.025f),
                -0.1f + (Random.value * 0.025f),
                -0.1f + (Random.value * 0.025f)) * this.shakeTime;
        }

        if (this.moveFlex)
        {
            RaycastHit checkHit;
            int mask = 1 << LayerMask.NameToLayer("CameraMovement");

            if (!Physics.Raycast(this.RayCastCheck.transform.position, this.RayCastCheck.transform.forward, out checkHit, Mathf.Infinity, mask) || this.moveCounter > 12)
            {
                if (this.moveCounter < 6)
                {
                    this.lastPos = this.transform.position;
                }

                this.moveFlex = false;
                this.isMoving = false;
                this.moveCounter = 0;
                this.moveFactor = new Vector3(-1, -1, -1);
                this.inAction = false;
                this.mousePosition = new Vector3(-1, -1, -1);
            }
            else
            {
                this.lastPos = this.transform.position;

                // The momentum loses 10% per frame. The counter caps a fling at 13 frames.
                this.moveFactor.x = Mathf.Lerp(this.moveFactor.x, 0.0f, 0.1f);
                this.moveFactor.z = Mathf.Lerp(this.moveFactor.z, 0.0f, 0.1f);
                this.transform.Translate(
                    this.moveFactor.x * this.GetMoveSpeed(),
                    0,
                    this.moveFactor.z * this.GetMoveSpeed());

                this.moveCounter++;

                // This second check undoes this frame's step if it left the area.
                if (!Physics.Raycast(this.RayCastCheck.transform.position, this.RayCastCheck.transform.forward, out checkHit, Mathf.Infinity, mask))
                {
                    this.transform.position = this.lastPos;
                }
            }
        }
    }

    /// <summary>
    /// Zooms the camera to the specified factor.
    /// </summary>
    /// <param name="factor">Zoom factor.</param>
    private void Zoom(float factor)
    {
        if (UICamera.hoveredObject.name.Equals("UI Root (2D)") && MenuController.SP.GetState() == MenuController.MenuStates.inGame && PopupManager.Instance.ActivePopups.Count == 0)
        {
            // Zooming further past a limit is refused, but a zoom back towards the range is
            // allowed.
            if (this.transform.position.y >= this.ZoomMax && factor < 0)
            {
                // no zoom
            }
            else if (this.transform.position.y <= this.ZoomMin && factor > 0)
            {
                // no zoom
            }
            else
            {
                // Zoom moves along RayCastCheck's forward axis, so height changes with factor
                // times ZoomSensitivity.
                Vector3 newPos = this.transform.position + this.RayCastCheck.transform.forward * factor * this.ZoomSensitivity;
                // A step that would cross ZoomMin or ZoomMax is dropped as a whole rather than
                // clamped.
                if (newPos.y <= this.ZoomMax && newPos.y >= this.ZoomMin)
                {
                    this.inAction = true;
                    // isMoving is cleared so releasing after a pinch does not start a fling.
                    this.isMoving = false;
                    this.transform.position = newPos;
                    this.CheckForMoveArea();
                }
            }
        }
    }
}
