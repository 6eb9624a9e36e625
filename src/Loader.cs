using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets;

/// <summary>
/// Overall customized Loader including camera inits as well as eventual required server calls
/// </summary>
public class Loader : MonoBehaviour
{
    /// <summary>
    /// Loader
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Loader SP;

    /// <summary>
    /// Loader Screen
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject LoaderScreen;

    /// <summary>
    /// Holds the current Loading Phase of the game login as int
    /// 0 => Nothing has to be loaded
    /// 1 => Loader is restarting application (not in use - May be used for future versions)
    /// 2 => Loading Shop Data
    /// 3 => Loaing Friends Data
    /// 4 => Loading All Unit Data
    /// 5 => Loading All Spell Data
    /// 6 => Loading AllMissions
    /// 7 => Loading News
    /// 8 => Loading Level up features
    /// 9 => Loading Tutorial Config
    /// 10 => Loading Help Config
    /// 11 => Load payment item
    /// 12 => Open Payment
    /// 13 => Load game scene
    /// </summary>
    public int LoadPhase { get; set; }

    /// <summary>
    /// Guards the one-time setup that runs after the game scene becomes active.
    /// </summary>
    private bool setStart;

    /// <summary>
    /// Awake gameObject name check to determine if this is the first one
    /// </summary>
    private void Awake()
    {
        // The object name marks the first Loader: any later Loader that finds it destroys its own
        // object. Restarter.ChangeAccount looks up the same name to remove this object.
        if (GameObject.Find("MainControl_1"))
        {
            Destroy(gameObject);
        }

        gameObject.name = "MainControl_1";
        LoaderScreen.SetActive(true);
        // Keeps the screen awake during the long load sequence.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Init startup values for the application
    /// </summary>
    // Use this for initialization
    private void Start()
    {
        // Only the first Loader becomes SP; later ones leave it unchanged.
        if (SP == null)
        {
            SP = this;
        }

        // Store link per platform; any other platform, the editor included, gets the web page.
        if (Application.platform == RuntimePlatform.Android)
        {
            Player.SP.GameURL = "market://details?id=com.alvario.spacebash";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Player.SP.GameURL = "itms-apps://itunes.apple.com/app/id";
        }
        else
        {
            Player.SP.GameURL = "https://de.alvario.com/";
        }

        SoundController.SP.SetBackgroundMusic(false);
        Application.targetFrameRate = 60;
        // Keeps this object alive when scene 1 loads, because Update finishes the game setup
        // there.
        DontDestroyOnLoad(this);

        // Loading UserName
        if (PlayerPrefs.HasKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Username"))
        {
            Player.SP.UserName = PlayerPrefs.GetString(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Username");
        }
        else
        {
            // A missing saved key leaves an empty string rather than null; the password below
            // follows the same rule.
            Player.SP.UserName = string.Empty;
        }

        // Loading PassWord, which is saved encrypted. One saved in plain text by an older version
        // does not decrypt and is read as it is.
        if (PlayerPrefs.HasKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Password"))
        {
            try
            {
                Player.SP.Password = PlayerPrefStorage.SP.GetData("Password");
            }
            catch (System.Exception)
            {
                Player.SP.Password = PlayerPrefs.GetString(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Password");
            }
        }
        else
        {
            Player.SP.Password = string.Empty;
        }

        setStart = false;

        // Debug builds stop at the login menu, filled with the saved credentials. Other builds
        // mark the live server and request translations for the system language.
        if (Debug.isDebugBuild)
        {
            LoginWindow.SP.SetUserPrefs(Player.SP.UserName, Player.SP.Password);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.login);
        }
        else
        {
            Player.SP.IsLiveServer = true;
            NetworkController.SP.SetServerURL(1, false, false);
            NetworkFunctionsPlayer.SP.TranslationRequest(Application.systemLanguage.ToString());
        }
    }

    /// <summary>
    /// Polls LoadPhase only while scene 0 is active. Each request phase resets to 0 before sending,
    /// so its request goes out once and the loader then idles until the next phase is set. Phase 1
    /// and any value not listed do nothing.
    /// </summary>
    private void Update()
    {
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            switch (LoadPhase)
            {
                case 0:
                    // 0 => Nothing has to be loaded
                    break;
                case 2:
                    LoadPhase = 0;
                    NetworkFunctionsShop.SP.ShopOverviewRequest();
                    break;
                case 3:
                    LoadPhase = 0;
                    NetworkFunctionsFriends.SP.FriendOverviewRequest();
                    break;
                case 4:
                    LoadPhase = 0;
                    NetworkFunctionsPlayer.SP.GetAllUnitsDataRequest();
                    break;
                case 5:
                    LoadPhase = 0;
                    NetworkFunctionsPlayer.SP.GetAllSpellsDataRequest();
                    break;
                case 6:
                    LoadPhase = 0;
                    NetworkFunctionsQuest.SP.GetAllQuestsRequest();
                    break;
                case 7:
                    LoadPhase = 0;
                    NetworkFunctionsNews.SP.GetNewsRequest();
                    break;
                case 8:
                    LoadPhase = 0;
                    NetworkFunctionsPlayer.SP.LevelUpConfigRequest();
                    break;
                case 9:
                    LoadPhase = 0;
                    NetworkFunctionsQuest.SP.StoryQuestConfigRequest();
                    break;
                case 10:
                    LoadPhase = 0;
                    NetworkFunctionsPlayer.SP.HelpConfigRequest();
                    break;
                case 11:
                    LoadPhase = 0;
                    NetworkFunctionsPayment.SP.GetPaymentItem();
                    break;
                case 12:
                    LoadPhase = 0;
                    PaymentController.SP.Open();
                    break;
                case 13:
                    SceneManager.LoadScene(1);
                    break;
            }
        }
        else if (SceneManager.GetActiveScene().buildIndex == 1 && !setStart)
        {
            // The scene 1 branch runs once: setStart and the disabling of this component at the
            // end both stop it from repeating.
            CameraController.Instance.CenterCamera(new Vector3(25, 0, 25), 1f);

            LoaderScreen.SetActive(false);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
            Sector.SP.SetPlaceGridsSize();
            BuildingController.SP.UpdateAllBuildings();
            ObstacleController.SP.UpdateAllObstacles();

            // Resetting MenuController Hud UI
            for (int i = 0; i < MenuController.SP.Hud.Length; i++)
            {
                MenuController.SP.Hud[i].gameObject.SetActive(true);
            }

            // All HUD entries are shown first, then the first five but the general HUD are hidden,
            // leaving it and any from 5 on visible. Hud needs at least five entries.
            MenuController.SP.Hud[(int)MenuController.HUDElelements.buildingMenu].gameObject.SetActive(false);
            MenuController.SP.Hud[(int)MenuController.HUDElelements.unitMenu].gameObject.SetActive(false);
            MenuController.SP.Hud[(int)MenuController.HUDElelements.placeModeHUD].gameObject.SetActive(false);
            MenuController.SP.Hud[(int)MenuController.HUDElelements.upgradeWallsHUD].gameObject.SetActive(false);

            // Register on player update event and request first HUD call
            PlayerDataHUD.SP.RegisterPlayerUpdateEvent();
            NetworkFunctionsPlayer.SP.PlayerHUD();
            setStart = true;
            PlayerDataHUD.SP.UpdateQuestData();
            CitizenSpawnController.SP.Activate();

            Player.PlayerData cPlayerData = Player.SP.CurrentPlayerData;
            // The tutorial takes precedence, so neither news nor start pop-ups are handled while
            // it runs. When news exists, its textures are loaded and the start pop-ups are not
            // opened here.
            if (cPlayerData.Tutorial.IsTutorial)
            {
                TutorialController.SP.BeginNextStep();
            }
            else
            {
                if (News.SP.GameNews.Count > 0)
                {
                    StartCoroutine(NetworkFunctionsNews.SP.LoadTextures());
                }
                else
                {
                    if (Fight.SP.FightRewards.Count > 0)
                    {
                        // Fight rewards are queued before advertisements, so they come first when
                        // both exist.
                        MenuController.SP.GameStartPopUps.Add(MenuController.MenuStates.fightReward);
                    }

                    if (Advertisement.SP.GameAdvertisement.Count > 0)
                    {
                        MenuController.SP.GameStartPopUps.Add(MenuController.MenuStates.advertisment);
                    }

                    MenuController.SP.OpenStartPopUp();
                }
            }

            // stop updating after MenuController call
            enabled = false;
        }
    }
}
