/*
 * Resets the game either by clearing the owner's current sector back to the plain in-game view or
 * by tearing down the persistent root objects and reloading scene 0. RestartGame picks the path:
 * the light reset runs only outside scene 0, in the player's own sector and outside the tutorial,
 * and every other case goes to ChangeAccount. ChangeAccount detaches input handlers, disables the
 * camera and destroys the named roots, then LoadLevel reloads scene 0 a few frames later. A return
 * from the background on mobile triggers RestartGame.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets;

/// <summary>
/// Restarter to manage styles and the objects which are destroyed
/// </summary>
public class Restarter : MonoBehaviour
{
    /// <summary>
    /// Restarter
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Restarter SP;

    private bool wasPaused;

    /// <summary>
    /// Restarts the game from scratch with cleanup of the different objects created and/or connected to CS at the moment
    /// </summary>
    public void RestartGame()
    {
        // Scene 0 is the loader scene, so there only a full reload makes sense.
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            if (!Sector.SP.CurrentSector.IsOwner)
            {
                ChangeAccount();
            }
            else
            {
                // Tutorial sessions always take the full reload rather than the in-place reset.
                if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                {
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                    PopupManager.Instance.ClosePopup();

                    // Restoring different places mode changes
                    if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
                    {
                        MenuController.SP.ActivatePlaceMode(false);
                        BuildingController.SP.PlaceGrid.SetActive(false);
                        BuildingController.SP.SetPinActive(true);
                        FightingCharacterController.SP.UnitLandingPlace.SetActive(false);
                        BuildMenuHUD.SP.ResetForNewBuilding();
                        BuildingController.SP.SwitchPlaceMode(PlaceMode.none);
                    }
                    else if (BuildingController.SP.GetPlaceMode() == PlaceMode.place)
                    {
                        BuildingController.SP.CancelInteraction();
                        BuildMenuHUD.SP.ClosePlaceMode();
                    }
                    else if (BuildingController.SP.GetPlaceMode() == PlaceMode.none)
                    {
                        // Even with no place mode active, any pending building is cancelled and
                        // the place-mode HUD closed.
                        BuildingController.SP.CancelBuilding();
                        BuildMenuHUD.SP.ClosePlaceMode();
                    }

                    // Destroying pins representing visiting buildings
                    for (int i = 0; i < BuildingController.SP.SectorPins.Count; i++)
                    {
                        Destroy(BuildingController.SP.SectorPins[i]);
                    }

                    // The list is cleared after destroying its pins so it keeps no references to
                    // destroyed objects.
                    BuildingController.SP.SectorPins.Clear();
                    
                    MobileAppTrackingManager.ResumeFromBackground();

                    TimerController.ResetTickTimer();
                    // The tick timer is reset before the new tick request so both start from the
                    // same point.
                    NetworkFunctionsPlayer.SP.TickRequest(true);
                }
                else
                {
                    ChangeAccount();
                }
            }
        }
        else
        {
            ChangeAccount();
        }
    }

    public void ChangeAccount()
    {
        // Stop all running input events
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            // The events are reached through the type and outlive the scene, so the handlers are
            // removed before the controller is destroyed.
            PlayerInputEvent.Click -= ClickController.SP.Click;
            PlayerInputEvent.SpawnUnit -= ClickController.SP.SpawnUnit;
            PlayerInputEvent.MoveBuilding -= ClickController.SP.MoveBuilding;
            CameraController.Instance.SetActive(false);
        }

        // Destroy GameObjects
        if (GameObject.Find("MainControl_1"))
        {
            // This is the Loader object; if it stayed, the reloaded scene's Loader would find the
            // name in Awake and destroy itself.
            Destroy(GameObject.Find("MainControl_1"));
        }

        if (GameObject.Find("UI Root (2D)"))
        {
            Destroy(GameObject.Find("UI Root (2D)"));
        }

        if (GameObject.Find("Scripts"))
        {
            Destroy(GameObject.Find("Scripts"));
        }

        StartCoroutine(LoadLevel());
    }

    private IEnumerator LoadLevel()
    {
        // Destroy takes effect at the end of the frame, so waiting three frames lets the destroyed
        // roots be gone before scene 0 loads.
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        SceneManager.LoadScene(0);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // On mobile, returning from the background triggers a restart; going to the background
        // only records the pause.
        if (pauseStatus && Application.isMobilePlatform)
        {
            // The flag makes a resume restart the game only after a recorded pause.
            wasPaused = true;
        }
        else if (!pauseStatus && wasPaused && Application.isMobilePlatform)
        {
            wasPaused = false;
            RestartGame();
        }
    }

    private void Start()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
