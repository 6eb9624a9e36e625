// Part of the start program (see Program.cs): the game's two scenes, composed in code since the scene files are not
// in the repository. A scene file holds the objects, their components and the references set in the editor; here the
// objects and components are placed by name, and the references are set from what the code does with them: a field
// whose object (or its parent) the code asks GetComponent<T>() of gets an object carrying T, a field the code instantiates is a
// prefab (kept under an inactive holder, so only its copies run), an array the code indexes gets placeholder entries,
// an object with a script that the code shows and hides with SetActive starts hidden, an array filled from the
// server's data has the data's size.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

/// <summary>Builds scene 0 (loading and login) and scene 1 (the base).</summary>
public static class Scenes
{
    /// <summary>
    /// The windows MenuController switches, in MenuStates order from login. Each window's script and parts sit on an object
    /// that stays active (the scripts fill their lists and start coroutines while closed); Menus[state - 1] is its child "Window".
    /// </summary>
    const string Windows = "LoginWindow ShopWindow BuildingOverviewWindow SectorOverviewWindow FightEndWindow UnitDetailWindow "
        + "SpellDetailWindow ResourceTrade ObstacleRemove SectorList BuyResourcePopUp BuyFightWindow FightInfoWindow InvitesOverview "
        + "SearchWindow ResultWindow BuySlotWindow CollectAllRewardWindow MessageWindow MessageDetail SettingsWindow EnemyChoiceWindow "
        + "FightRewardWindow FriendActivityWindow RankingWindow AchievementReward EditContact ShopDetailWindow BuyUnitWindow "
        + "StoryQuestWindow MiniQuestWindow TimeQuestWindow QuestFinishedPopup UpgradeDetail NewsWindow SkipQuestPopup "
        + "CheckVersionWindow FriendInfoWindow UpgradePopUp LevelUpPreviewWindow WorkerInfoPopUp ContactSender RankingFightPopup "
        + "FriendSuggestion PaymentWindow LegalNotice AppRating LoginFailure AdvertismentWindow HelpWindow StarterPacketWindow "
        + "FirstPaymentWindow ShieldInfoPopUp PaymentPreviewWindow AdditionalTutorialWindow";

    /// <summary>MenuController.Hud in HUDElelements order: build menu, fight, general, place mode, walls.</summary>
    static readonly string[] Huds = { "BuildMenuHUD", "FightHUD UnitHUD SpellHUD TutorialFightHUD",
        "PlayerDataHUD HUDButtonActions FriendHUD PaymentIcons", "HUDButtonActions", "UpdateWallsHUD" };

    /// <summary>
    /// The prefab arrays indexed by model ids (size; 0: a single prefab), the component the code takes from the prefab, the
    /// layer of its collider (for the taps).
    /// The server's data gives building models 0, 10, ... 90 (plus the level); walls are 90 to 99, the last ten entries, as
    /// the wall code expects. All entries of an array share one blank prefab.
    /// </summary>
    static readonly string[][] Models =
    {
        new[] { "BuildingPrefabs", "100", "AbstractBuilding", "Building" }, new[] { "BuildingSitePrefabs", "10", "AbstractBuilding", "Building" },
        new[] { "WallCornerPrefabs", "22", "AbstractBuilding", "Building" }, new[] { "WallCrossPrefabs", "22", "AbstractBuilding", "Building" },
        new[] { "WallTPiecesPrefabs", "22", "AbstractBuilding", "Building" }, new[] { "DestroyedPrefabs", "10", "DestroyedBuilding", null },
        new[] { "UnitPrefabs", "20", "AbstractCharacter", "Unit" }, new[] { "SpellPrefabs", "20", "AbstractSpell", null },
        new[] { "ObstaclePrefabs", "20", "AbstractObstacles", "Obstacle" }, new[] { "ResourcePin", "0", "ResourcePin", "Pin" },
        new[] { "FriendPin", "0", "FriendPin", "FriendPin" },
    };

    /// <summary>
    /// The tab and page buttons of the windows: the window, the button's script and the Category (.SubCategory) of each
    /// button, in the order the tabs stand (none: one button with the script's methods).
    /// </summary>
    static readonly string[] Tabs = { "MessageWindow MessagesTab 0 1 3 4", "InvitesOverview InvitesTab 0 1", "RankingWindow RankingTabs 0 1 2",
        "RankingWindow RankingClickScroll", "RankingWindow AchievementClickScroll", "StoryQuestWindow StoryQuestTab 0 1", "SettingsWindow SettingsTabs 1 2 3 4",
        "AcademyWindow AcademyTab 0 1 2 3 4", "ShopWindow ShopTabs 0.0 0.1 0.2 0.3 0.4 1.0 1.1 1.2 1.3 1.4 1.5 1.6 1.7 1.8 1.9 1.10 1.11 2.0 2.1 3.0" };

    /// <summary>
    /// The parts that sit inside a container their script shows and hides (script, container, parts; an array's parts go into
    /// the container of the same index), as in the prefab: a hidden slot, badge or panel takes its texts along.
    /// </summary>
    static readonly string[] Inside =
    {
        "FightEndWindow XPObject XP", "FightEndWindow LeagueObject LeaguePoints", "PlayerDataHUD FriendInfo FriendName FriendPins", "PlayerDataHUD FightInfo FightCounter",
        "BuyResourcePopUp Resource ResourceAmount ResourceName ResourceIcon", "QuestFinishedPopup TaskObject TaskAmount TaskIcon",
        "AcademyWindow CurrentUpgrade CurrentUpgradeInfo", "AcademyWindow UpgradeBTN UpgradeBTNText", "AcademyWindow NonUpgradeBTN NonUpgradeBTNText",
        "AchievementManager Reward RewardIcon RewardAmount", "ArmyItem LevelBG Level", "BuildingOverviewWindow TabAction TabActionBG TabActionIcon",
        "FightHUD InfoDisplayUnitPlacementError InfoDisplayUnitPlacementErrorText InfoDisplayUnitPlacementErrorIcon", "FightHUD LeagueInfo League",
        "FightHUD PveInfo PVEProgress PVEProgressPercent PVESkull1 PVESkull2 PVESkull3", "FightHUD PvpInfo PVPProgress PVPProgressPercent PVPSkull1 PVPSkull2 PVPSkull3 Name FightFameWin FightFameLoose",
        "FightHUD TimeBG FightTime", "FightHUD SkipCooldownButton FightWarmupTime",
        "FightRewardWindow ShieldObject ShieldTime", "HeadquarterWindow Tabs TabSpells TabUnits", "LoginWindow NameObject NameLabel", "LoginWindow PasswordObject PasswordLabel",
        "PaymentItem Discount DiscountAmount", "PaymentItem BonusItem BonusItemAmount BonusItemIcon", "ProductionTab Resource1 Resource1Amount Resource1Icon",
        "ProductionTab Resource2 Resource2Amount Resource2Icon", "ProductionTab Resource3 Resource3Amount Resource3Icon",
        "SettingsWindow AccountChangeContent AccountChangePassword AccountChangeUserName", "SettingsWindow HelpContent HelpAmount HelpHeadline HelpText",
        "ShopDetailWindow Production ProductionIcon ProductionName", "ShopDetailWindow Resource1 Resource1Amount Resource1Icon",
        "ShopDetailWindow Resource2 Resource2Amount Resource2Icon", "ShopDetailWindow Resource3 Resource3Amount Resource3Icon", "ShopItemManager NewBG New",
        "SpellItemManager LevelBG LevelText", "SpellItemManager SpellAmountBG SpellAmount",
        "UnitItemManager LevelBG LevelText", "UnitItemManager UnitAmountBG UnitAmount", "ShopWindow ContentBuilding BuildingAmount BuildingDuration BuildingSize BuildButton DetailCostsGrid",
        "ShopWindow ContentResources ResourceScrollview ResourceCosts ResourceStorage ResourceIcon ResourceStorageCapacity", "ShopWindow BoosterItemBG BoosterContent",
        "ShopWindow ContentFightMaximum BoosterScrollview BoosterItemBG BoosterInfoBTN BuyBoosterButton BuyBoosterCosts MaximumFightsReached", "ShopWindow BuyBoosterCosts BoosterCosts",
        "ShopWindow ContentDefense ShieldScrollview ShieldCosts ShieldDuration", "MessageWindow InboxContent InboxGrid ScrollViewInbox ScrollbarInbox InboxCounter",
        "MessageWindow OutboxContent OutboxGrid ScrollViewOutbox ScrollbarOutbox OutboxCounter", "MessageWindow ContactContent ContactGrid ScrollViewContact ScrollbarContact ContactsCounter",
        "MessageWindow NewMessageContent Receiver Subject Message AllFriends", "MessageWindow Receiver ReceiverName", "InvitesOverview InvitesContent InviteGrid ScrollViewInvites ScrollbarInvites",
        "InvitesOverview RequestContent RequestGrid ScrollViewRequests ScrollbarRequests", "RankingWindow LevelRankingContent LevelGrid LevelPages",
        "RankingWindow LeagueRankingContent LeagueGrid LeaguePages", "RankingWindow AchievementContent AchievementGrid",
        "ShopWindow ContentBooster ContentFightMaximum ContentDefense",
        "UnitProduction ProductionDetails ProductionUnitTime ProductionAllUnitsTime ProductionFinishCosts ProductionFinishAllCosts",
    };

    /// <summary>Arrays whose size must match the server's data: the activity reward cards (activityCards).</summary>
    static readonly Dictionary<string, int> Sizes = new Dictionary<string, int> { { "FriendActivityWindow::Rewards", 3 } };

    /// <summary>The item size of each carousel's UIWrapContent: the step its window's scroll buttons move the view.</summary>
    static readonly Dictionary<string, int> Steps = new Dictionary<string, int>
    {
        { "UnitProduction::ItemGrid", 192 }, { "AcademyWindow::AvailableUpgradeGrid", 200 }, { "EnemyChoiceWindow::EnemyGrid", 200 }, { "ShopWindow::ItemGrid", 200 },
    };

    /// <summary>What the code takes from a prefab through a local or field that other branches fill from other prefabs (the scan sees one).</summary>
    static readonly Dictionary<string, string> AlsoNeeds = new Dictionary<string, string> { { "UnitProduction::FirstSlot", "SlotChildren" },
        { "SectorOverviewWindow::SectorItem", "TerritoryItemManager" }, { "SectorOverviewWindow::StepItem", "TerritoryItemManager" }, { "SectorOverviewWindow::PointItem", "TerritoryItemManager" } };

    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Assembly Game = typeof(Loader).Assembly;
    static readonly MethodInfo AddScene = typeof(EngineHost).GetMethod("AddSceneComponent"), GetOne = typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes);
    static readonly Dictionary<Type, Component> Placed = new Dictionary<Type, Component>();
    static readonly List<Component> Fresh = new List<Component>();
    static Dictionary<string, List<Type>> needs;
    static HashSet<string> instantiated, indexed, shown, hidden;
    static Dictionary<string, Type> casts;

    /// <summary>The scene's root objects (and the kept ones): where the commands look for components.</summary>
    public static readonly List<GameObject> Roots = new List<GameObject>();

    /// <summary>Game components by class name.</summary>
    public static readonly Dictionary<string, Type> Types = Game.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t))
        .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

    public static void Register()
    {
        EngineHost.RegisterScene(0, "Loader", BuildLoader);
        EngineHost.RegisterScene(1, "Game", BuildBase);
    }

    /// <summary>
    /// Scene 0: MainControl (Loader and the controls), UI Root (2D) (menus, HUDs, popups), Scripts (network, data), all three
    /// kept across scenes (Restarter.ChangeAccount destroys them), and Restarter, which each scene has.
    /// </summary>
    static void BuildLoader()
    {
        Begin();
        var scripts = Place(Root("Scripts"), "DontDestroyOnLoad Player Sector Building Obstacle Storage Map Fight FightingUnits FightingSpells "
            + "Shop UnlockedItemsController Friends StoryQuests MiniQuests TimeQuests News LevelUpConfig Help PaymentPackages Achievements "
            + "AchievmentController Academy Production Resource Barracks Messages Ranking Advertisement ResourceCheck UpgradeController "
            + "NetworkFunctionsPlayer NetworkFunctionsShop NetworkFunctionsFriends NetworkFunctionsQuest NetworkFunctionsNews "
            + "NetworkFunctionsPayment NetworkFunctionsBuildings NetworkFunctionsObstacle NetworkFunctionsResources NetworkFunctionsProduction "
            + "NetworkFunctionsAcademy NetworkFunctionsFightingUnits NetworkFunctionsFightingSpells NetworkFunctionsRanking "
            + "NetworkFunctionsBarracks NetworkFunctionsMap NetworkFunctionsMessages");
        var ui = Root("UI Root (2D)");
        ui.AddComponent<UIRoot>();
        Place(ui, "DontDestroyOnLoad MenuController PopupManager");
        var camera = Child(ui.transform, "Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();
        scripts.GetComponent<Player>().Version = 1; // the client version the server's data expects (clientVersion)
        var menu = ui.GetComponent<MenuController>();
        menu.Menus = Windows.Split(' ').Select(w => Child(Place(Child(ui.transform, w), w).transform, "Window").transform).ToArray();
        menu.Hud = Huds.Select((h, i) => Place(Child(ui.transform, ((MenuController.HUDElelements)i).ToString()), h).transform).ToArray();
        Place(Child(ui.transform, "FinishBuildingWindow"), "FinishBuildingWindow");
        var info = Place(Child(ui.transform, "TutorialInfo"), "TutorialInfo").GetComponent<TutorialInfo>();
        menu.TutorialPopUps = new[] { Child(info.transform, "TutorialPopUp").transform }; // what OpenPopUp(0) shows: the step's text and button
        info.TutorialDescription = Child(menu.TutorialPopUps[0], "TutorialDescription").AddComponent<UILabel>();
        info.Button = Child(menu.TutorialPopUps[0], "Button");
        Child(info.Button.transform, "Button").AddComponent<UILabel>().text = "OK"; // the button's caption in the prefab
        Place(Child(ui.transform, "TutorialChangeName"), "TutorialChangeName");
        Place(Child(menu.Menus[(int)MenuController.MenuStates.settings - 1], "ChangeNameWindow"), "ChangeNameWindow");
        var popups = ui.GetComponent<PopupManager>();
        var holder = Holder(popups.transform);
        popups.PopupPrefabs = new List<Popup> { (Popup)Make(holder, "Popup", typeof(Popup), null, 1),
            (Popup)Make(holder, "LevelUpPopup", typeof(Popup), new List<Type> { typeof(LevelUpPopUp) }, 1) };
        Place(Root("MainControl"), "Loader NetworkController SoundController TimerController PlayerPrefStorage Translation PaymentController");
        Place(Root("Restarter"), "Restarter"); // not kept: ChangeAccount's coroutine must outlive the three objects it destroys
        Finish();
        foreach (var hud in menu.Hud.Concat(menu.TutorialPopUps)) { hud.gameObject.SetActive(false); }
        var storage = ((BuildingOverviewWindow)Placed[typeof(BuildingOverviewWindow)]).StorageContent; // inside the window: the menu switch disables it
        storage.transform.parent = menu.Menus[(int)MenuController.MenuStates.buildingOverview - 1];
        PutInside(ui.transform);
        var contact = ((ContactSender)Placed[typeof(ContactSender)]).ResultBG.GetComponent<ContactSenderManager>();
        contact.Checkbox.onChange.Add(new EventDelegate(contact, "OnChanceSetCurrentNameAsReceiver")); // each row's copy calls its own row
        var trade = (ResourceTrade)Placed[typeof(ResourceTrade)];
        trade.TradeBar.GetComponent<UIProgressBar>().onChange.Add(new EventDelegate(trade, "OnDragChanceTradeParameters"));
        AddTabs(ui.transform);
        var shop = (ShopWindow)Placed[typeof(ShopWindow)];
        shop.BuildingScrollview.parent = shop.ContentBuilding.transform; // the building cards sit in the container that their tab shows and hides
        var card = shop.ShopBuildingItem.GetComponent<ShopItemManager>();
        card.Level.transform.parent = card.LevelBG.transform; // the unlock text sits on its badge, which the card hides when it can be built
        var login = (LoginWindow)Placed[typeof(LoginWindow)];
        login.ServerChoice.items.AddRange(new[] { "DEV", "LIVE", "LOCAL" });
        login.ServerChoice.onChange.Add(new EventDelegate(login, "OnValueChange"));
        login.DeviceId.onChange.Add(new EventDelegate(login, "ToogleDeviceId"));
        var messages = (MessageWindow)Placed[typeof(MessageWindow)];
        messages.AllFriends.onChange.Add(new EventDelegate(messages, "OnChanceSendMessageToAllFriends"));
        messages.ReceiverInput.label = messages.ReceiverName; // each input shows its text in its label
        messages.SubjectInput.label = messages.Subject;
        messages.MessageInput.label = messages.Message;
        UICamera.hoveredObject = ui; // touches on the world land on the UI root, as NGUI reports them
    }

    /// <summary>Scene 1: the camera, the base's controllers, the parents Buildings and Citizen, the floor.</summary>
    static void BuildBase()
    {
        Begin();
        var camera = Root("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(25, 30, 25);
        camera.transform.eulerAngles = new Vector3(90, 0, 0); // looks straight down, like the taps
        var view = Place(camera, "CameraController").GetComponent<CameraController>();
        view.ZoomMin = 10;
        view.ZoomMax = 40;
        view.MoveSensitivity = view.ZoomSensitivity = 1;
        var controllers = Place(Root("Controllers"), "BuildingController ClickController FightingCharacterController FightingSpellController "
            + "ObstacleController CitizenSpawnController TutorialController QuestController TouchControls PaymentPreviewController Restarter");
        var touch = controllers.GetComponent<Assets.TouchControls>();
        touch.TapThreshold = 0.5f; // a touch held longer is a long press
        touch.ZoomSensitivity = touch.RotateSensitivity = 1;
        Root("Buildings");
        Root("Citizen");
        Ground("Floor");
        Ground("CameraMovement");
        var landing = Fit(Root("UnitLandingPlace"), "FightingCharacterController::UnitLandingPlace");
        landing.SetActive(false);
        controllers.GetComponent<FightingCharacterController>().UnitLandingPlace = landing;
        var sides = landing.GetComponent<LightForce.SwitchShader>().Sides;
        for (int i = 0; i < sides.Length; i++)
        {
            sides[i].gameObject.layer = LayerMask.NameToLayer("LandingPlace"); // the strips along the edges, which Sector.SetPlaceGridsSize scales
            sides[i].size = new Vector3(1, 1, 4);
            sides[i].transform.localEulerAngles = new Vector3(0, i < 2 ? 0 : 90, 0); // sides 2 and 3 run along x
        }
        foreach (var c in Fresh.ToArray())
        {
            foreach (var m in Models)
            {
                var field = c.GetType().GetField(m[0]);
                Type type;
                if (field == null || !Types.TryGetValue(m[2], out type)) { continue; }
                var elementType = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                var array = Array.CreateInstance(elementType, Math.Max(1, int.Parse(m[1])));
                var sized = new Dictionary<Vector3, GameObject>(); // one prefab per ground size
                for (int i = 0; i < array.Length; i++)
                {
                    var ground = Ground(m[0], i);
                    GameObject go;
                    if (!sized.TryGetValue(ground, out go))
                    {
                        go = sized[ground] = Child(Holder(c.transform), m[0]);
                        var main = Add(go, type, 1);
                        var drop = main.GetType().GetField("DropAni"); // a pin's end animation: its clip's events, received by PinAnimationEvents
                        if (drop != null)
                        {
                            var ani = (Animator)drop.GetValue(main);
                            Add(ani.gameObject, typeof(LightForce.PinAnimationEvents), 2);
                            ani.Events["StartEnd"] = new[] { "CollectResource", "DestroyPinLabel", "DestroyGameObject" };
                        }
                        var model = main.GetType().GetField("Model");
                        if (model != null && model.GetValue(main) == null) { model.SetValue(main, Child(go.transform, "Model").transform); }
                        var box = model != null ? ((Transform)model.GetValue(main)).gameObject : go;
                        if (m[3] != null) { (box.GetComponent<BoxCollider>() ?? box.AddComponent<BoxCollider>()).gameObject.layer = LayerMask.NameToLayer(m[3]); }
                        if (ground.x * ground.z > 1) { box.GetComponent<BoxCollider>().center = new Vector3((ground.x - 1) / 2, 0, (ground.z - 1) / 2); box.GetComponent<BoxCollider>().size = ground; } // from the first tile over the whole ground
                        if ((main is AbstractCharacter || main is AbstractSpell) && go.GetComponent<Rigidbody>() == null) { go.AddComponent<Rigidbody>(); } // they move: their colliders get the trigger and collision messages
                        if (main is AbstractCharacter) { go.GetComponent<BoxCollider>().isTrigger = true; } // a tower's range and a spell notice the units, which pass through
                        var building = main as AbstractBuilding;
                        if (building != null && building.AttackRange != null)
                        {
                            UnityEngine.Object.Destroy(building.AttackRange.gameObject); // the range trigger sits on the building's own object, whose script gets its messages
                            building.AttackRange = go.AddComponent<BoxCollider>();
                            building.AttackRange.isTrigger = true;
                        }
                    }

                    array.SetValue(elementType == typeof(GameObject) ? (object)go : go.transform, i);
                }

                field.SetValue(c, field.FieldType.IsArray ? array : array.GetValue(0));
            }
        }

        Finish();
    }

    static void Begin()
    {
        Roots.RemoveAll(r => !r);
        foreach (var t in Placed.Keys.ToArray()) { if (!Placed[t]) { Placed.Remove(t); } }
        Fresh.Clear();
        if (needs == null) { Scan(); foreach (var n in AlsoNeeds) { needs[n.Key] = Needs(n.Key).Concat(new[] { Types[n.Value] }).ToList(); } }
    }

    /// <summary>Fills the references of the placed components (depth 0); the engine fills what is left (lists, deeper levels).</summary>
    static void Finish()
    {
        foreach (var c in Fresh.ToArray()) { Compose(c, 0); }
    }

    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        Roots.Add(go);
        return go;
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>An inactive child that keeps prefabs (and placeholders of singletons) from running.</summary>
    static Transform Holder(Transform owner)
    {
        var holder = owner.Find("Prefabs");
        if (holder == null) { holder = Child(owner, "Prefabs").transform; holder.gameObject.SetActive(false); }
        return holder;
    }

    /// <summary>A box of 200 x 200 tiles whose top is the ground (y = 0), on the layer of that name the ray casts look for.</summary>
    static void Ground(string layer)
    {
        var go = Root(layer);
        go.layer = LayerMask.NameToLayer(layer);
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(25, -0.5f, 25);
        box.size = new Vector3(200, 1, 200);
    }

    /// <summary>
    /// The ground a model stands on, in tiles (x, 1, z), which its collider covers: a building's size in the shop's data for its
    /// model (ids by tens, one a level), a building site's its index (the building's width); else one tile.
    /// </summary>
    static Vector3 Ground(string array, int index)
    {
        var item = Shop.SP.ShopBuildingEntries.Values.FirstOrDefault(e => e.Model == index - (index % 10));
        return array == "BuildingSitePrefabs" && index > 1 ? new Vector3(index, 1, index)
            : array == "BuildingPrefabs" && item.Width > 0 ? new Vector3(item.Width, 1, item.Height) : new Vector3(1, 1, 1);
    }

    /// <summary>Adds to an object set by hand what the code takes from the field's object.</summary>
    static GameObject Fit(GameObject go, string key)
    {
        foreach (var n in Needs(key)) { Add(go, n, 1); }
        return go;
    }

    /// <summary>Puts the parts (Inside) of the scripts under the root, prefabs included, into their containers.</summary>
    static void PutInside(Transform root)
    {
        foreach (var w in Inside.Select(x => x.Split(' ')))
        {
            foreach (var c in root.GetComponentsInChildren<Component>(true).Where(x => x.GetType().Name == w[0]))
            {
                Func<string, Array> get = n => { var v = c.GetType().GetField(n).GetValue(c); return v as Array ?? new[] { v }; };
                Func<object, Transform> of = o => o as Transform ?? (o as GameObject)?.transform ?? ((Component)o).transform;
                var boxes = get(w[1]);
                foreach (var parts in w.Skip(2).Select(get))
                {
                    for (int i = 0; i < parts.Length; i++) { of(parts.GetValue(i)).parent = of(boxes.GetValue(Math.Min(i, boxes.Length - 1))); }
                }
            }
        }
    }

    /// <summary>Adds the tab and page buttons (Tabs) to their windows, in the part that the menu shows.</summary>
    static void AddTabs(Transform ui)
    {
        foreach (var tabs in Tabs.Select(t => t.Split(' ')))
        {
            var window = ui.GetComponentsInChildren<Component>(true).First(c => c.GetType().Name == tabs[0]);
            var parent = window.transform.Find("Window") ?? window.transform;
            foreach (var tab in tabs.Skip(2).DefaultIfEmpty(string.Empty))
            {
                var button = Add(Child(parent, tabs[1] + tab), Types[tabs[1]], -1);
                var values = tab.Split('.');
                if (tab.Length > 0) { button.GetType().GetField("Category").SetValue(button, int.Parse(values[0])); }
                if (values.Length > 1) { button.GetType().GetField("SubCategory").SetValue(button, int.Parse(values[1])); }
            }
        }

        var ranking = (RankingWindow)Placed[typeof(RankingWindow)];
        ranking.GetComponentsInChildren<AchievementClickScroll>(true)[0].TabScrollview = ranking.Scrollview.transform; // the achievements' pages
    }

    /// <summary>Adds the named game components to the object; references of their types point to them.</summary>
    static GameObject Place(GameObject go, string names)
    {
        foreach (var name in names.Split(' '))
        {
            Type type;
            if (!Types.TryGetValue(name, out type)) { Console.WriteLine("[start] no class " + name); continue; }
            Placed[type] = Add(go, type, -1);
        }

        return go;
    }

    /// <summary>AddSceneComponent for game classes (with what the code takes from the component's own object), else AddComponent.</summary>
    static Component Add(GameObject go, Type type, int depth)
    {
        if (type.IsAbstract || type.IsInterface || type == typeof(Transform)) { return null; }
        var have = (Component)GetOne.MakeGenericMethod(type).Invoke(go, null);
        if (have != null) { return have; }
        if (type.Assembly != Game)
        {
            var added = go.AddComponent(type);
            var renderer = added as Renderer;
            if (renderer != null) { renderer.material = renderer.material; } // a renderer in a scene has its material
            return added;
        }

        var component = (Component)AddScene.MakeGenericMethod(type).Invoke(null, new object[] { go });
        for (var b = type; b.Assembly == Game; b = b.BaseType) { foreach (var n in Needs("self:" + b.FullName)) { Add(go, n, depth); } }
        if (depth >= 0) { Compose(component, depth); } else { Fresh.Add(component); }
        return component;
    }

    /// <summary>A placeholder object named after the field: the field's component plus the needed ones.</summary>
    static object Make(Transform parent, string name, Type type, List<Type> need, int depth)
    {
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
        {
            return type.IsAbstract || type == typeof(UnityEngine.Object) ? null : Activator.CreateInstance(type, true);
        }

        var go = Child(parent, name);
        var main = typeof(Component).IsAssignableFrom(type) ? Add(go, type, depth) : null;
        foreach (var n in need ?? new List<Type>()) { Add(go, n, depth); }
        return type == typeof(GameObject) ? go : type == typeof(Transform) ? (object)go.transform : main;
    }

    /// <summary>Sets the null scene references of a component, as the scene file would have (see the top of the file).</summary>
    static void Compose(Component component, int depth)
    {
        if (depth > 4) { return; }
        var home = component.transform;
        for (var t = component.GetType(); t.Assembly == Game; t = t.BaseType)
        {
            foreach (var f in t.GetFields(All))
            {
                if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(component) != null) { continue; }
                string key = Key(f);
                var need = Needs(key);
                bool prefab = instantiated.Contains(key);
                Type fieldType = f.FieldType, elementType = fieldType.IsArray ? fieldType.GetElementType() : null, cast;
                if (casts.TryGetValue(key, out cast) && (elementType ?? fieldType).IsAssignableFrom(cast)) { if (elementType != null) { elementType = cast; } else { fieldType = cast; } } // the type the code casts it to
                if (elementType != null && typeof(UnityEngine.Object).IsAssignableFrom(elementType))
                {
                    if (!indexed.Contains(key) && !prefab) { continue; }
                    bool cheap = elementType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(elementType);
                    int size;
                    if (!Sizes.TryGetValue(key, out size)) { size = cheap || depth == 0 || prefab ? 16 : 4; }
                    var array = Array.CreateInstance(fieldType.GetElementType(), size);
                    var shared = prefab ? Make(Holder(component.transform), f.Name, elementType, need, depth + 1) : null;
                    for (int i = 0; i < array.Length; i++) { array.SetValue(shared ?? Make(home, f.Name + i, elementType, need, depth + 1), i); }
                    f.SetValue(component, array);
                }
                else if (fieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(fieldType))
                {
                    var target = fieldType.Assembly == Game ? fieldType : (fieldType == typeof(GameObject) || fieldType == typeof(Transform)) && need.Count == 1 && need[0].Assembly == Game ? need[0] : null;
                    Component placed;
                    if (target != null && Placed.TryGetValue(target, out placed) && placed)
                    {
                        f.SetValue(component, fieldType == typeof(GameObject) ? (object)placed.gameObject : fieldType == typeof(Transform) ? placed.transform : placed);
                        continue;
                    }

                    bool single = new[] { "SP", "Instance" }.Any(n => fieldType.GetField(n, BindingFlags.Static | BindingFlags.Public) != null);
                    var up = Needs("parent:" + key);
                    var parent = prefab || single ? Holder(component.transform) : home;
                    if ((up.Count > 0 || hidden.Contains("parent:" + key)) && parent == home) { parent = ((GameObject)Make(home, f.Name + "Parent", typeof(GameObject), up, depth + 1)).transform; }
                    var made = Make(parent, f.Name, fieldType, need, depth + 1);
                    f.SetValue(component, made);
                    foreach (var n in Needs("child:" + key)) { Add(Child((made as GameObject ?? ((Component)made).gameObject).transform, n.Name), n, depth + 1); } // e.g. a badge's label
                    int step;
                    if (Steps.TryGetValue(key, out step)) { ((GameObject)made).GetComponent<UIWrapContent>().itemSize = step; }
                    if (shown.Contains(key) && hidden.Contains(key) && (fieldType.Assembly == Game || need.Any(n => n.Assembly == Game)))
                    {
                        (made as GameObject ?? ((Component)made).gameObject).SetActive(false); // e.g. a window's tab: its script waits
                    }
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(fieldType))
                {
                    f.SetValue(component, Make(home, f.Name, fieldType, need, depth + 1));
                }
            }
        }
    }

    static string Key(FieldInfo field) { return field.DeclaringType.FullName + "::" + field.Name; }

    static List<Type> Needs(string key)
    {
        List<Type> list;
        return needs.TryGetValue(key, out list) ? list : new List<Type>();
    }

    /// <summary>
    /// Reads the game's code (IL) once, following the values loaded from fields through locals, array and list
    /// elements, .gameObject/.transform, Instantiate and calls (and into the fields, arrays and lists a value is stored in): what
    /// GetComponent&lt;T&gt;() asks of a field's object (not when the
    /// component is tested against null anywhere: an optional one), which fields are instantiated, which arrays are indexed.
    /// </summary>
    static void Scan()
    {
        needs = new Dictionary<string, List<Type>>();
        instantiated = new HashSet<string>();
        indexed = new HashSet<string>();
        shown = new HashSet<string>();
        hidden = new HashSet<string>();
        casts = new Dictionary<string, Type>();
        var ops = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);
        var alias = new Dictionary<string, string>();
        var optional = new HashSet<string>();
        var flows = new List<KeyValuePair<string, string>>(); // (value, where it is stored): the value's objects serve there too
        foreach (var type in Game.GetTypes())
        {
            foreach (var m in type.GetMethods(All).Cast<MethodBase>().Concat(type.GetConstructors(All)))
            {
                var body = m.GetMethodBody();
                if (body == null) { continue; }
                byte[] il = body.GetILAsByteArray();
                var code = new List<KeyValuePair<OpCode, int>>();
                for (int i = 0; i < il.Length;)
                {
                    short opValue = il[i++];
                    if (opValue == 0xFE) { opValue = (short)(0xFE00 | il[i++]); }
                    OpCode op = ops[opValue];
                    var operandType = op.OperandType;
                    int size = operandType == OperandType.InlineNone ? 0 : operandType == OperandType.ShortInlineBrTarget || operandType == OperandType.ShortInlineI || operandType == OperandType.ShortInlineVar ? 1
                        : operandType == OperandType.InlineVar ? 2 : operandType == OperandType.InlineI8 || operandType == OperandType.InlineR ? 8
                        : operandType == OperandType.InlineSwitch ? 4 + 4 * BitConverter.ToInt32(il, i) : 4;
                    code.Add(new KeyValuePair<OpCode, int>(op, size == 1 ? il[i] : size == 2 ? BitConverter.ToUInt16(il, i) : size >= 4 ? BitConverter.ToInt32(il, i) : 0));
                    i += size;
                }

                Type[] typeArgs = type.IsGenericType ? type.GetGenericArguments() : null, methodArgs = m.IsGenericMethod ? m.GetGenericArguments() : null;
                var stack = new Stack<string>();
                var locals = new string[body.LocalVariables.Count + 1];
                Func<string> pop = () => stack.Count > 0 ? stack.Pop() : null;
                for (int k = 0; k < code.Count; k++)
                {
                    var op = code[k].Key;
                    int arg = code[k].Value;
                    string name = op.Name;
                    int slot = name.Length > 2 && name[name.Length - 2] == '.' && char.IsDigit(name[name.Length - 1]) ? name[name.Length - 1] - '0' : arg;
                    try
                    {
                        if (name == "ldarg.0" && !m.IsStatic) { stack.Push("self:" + type.FullName); }
                        else if (name.StartsWith("ldarg") && !name.StartsWith("ldarga")) { stack.Push(Arg(m, slot - (m.IsStatic ? 0 : 1))); }
                        else if (name.StartsWith("ldloc") && !name.StartsWith("ldloca")) { stack.Push(slot < locals.Length ? locals[slot] : null); }
                        else if (name.StartsWith("stloc")) { var value = pop(); if (slot < locals.Length) { locals[slot] = value; } }
                        else if (name == "ldfld" || name == "ldsfld" || name == "stfld")
                        {
                            var field = m.Module.ResolveField(arg, typeArgs, methodArgs);
                            string key = Key(field), aliased;
                            if (name == "stfld")
                            {
                                var value = pop();
                                pop();
                                if (value != null && field.Name.StartsWith("<")) { alias[key] = value; } else if (value != null) { flows.Add(new KeyValuePair<string, string>(value, key)); }
                                continue;
                            }
                            if (name == "ldfld") { pop(); }
                            var fieldType = field.FieldType;
                            bool objects = typeof(UnityEngine.Object).IsAssignableFrom(fieldType) || fieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(fieldType.GetElementType())
                                || fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) && typeof(UnityEngine.Object).IsAssignableFrom(fieldType.GetGenericArguments()[0]);
                            stack.Push(field.Name == "<>4__this" ? "self:" + fieldType.FullName : alias.TryGetValue(key, out aliased) ? aliased : objects ? key : null);
                        }
                        else if (name.StartsWith("ldelem")) { pop(); var value = pop(); if (value != null) { indexed.Add(value); } stack.Push(value); }
                        else if (name.StartsWith("stelem")) { var value = pop(); pop(); var array = pop(); if (value != null && array != null) { flows.Add(new KeyValuePair<string, string>(value, array)); } }
                        else if (name == "castclass" && stack.Count > 0 && stack.Peek() != null)
                        {
                            var to = m.Module.ResolveType(arg, typeArgs, methodArgs);
                            if (typeof(Component).IsAssignableFrom(to)) { casts[stack.Peek()] = to; }
                        }
                        else if (name == "castclass" || name == "isinst" || name == "unbox.any") { }
                        else if (name == "dup") { stack.Push(stack.Count > 0 ? stack.Peek() : null); }
                        else if (name == "call" || name == "callvirt" || name == "newobj")
                        {
                            var callee = m.Module.ResolveMethod(arg, typeArgs, methodArgs);
                            var args = new string[callee.GetParameters().Length];
                            for (int j = args.Length - 1; j >= 0; j--) { args[j] = pop(); }
                            string self = !callee.IsStatic && name != "newobj" ? pop() : null, push = null;
                            var calleeInfo = callee as MethodInfo;
                            for (int j = 0; j < args.Length; j++) { if (args[j] != null) { flows.Add(new KeyValuePair<string, string>(args[j], Arg(callee, j))); } }
                            if (callee.Name.StartsWith("GetComponent") && callee.Name != "GetComponentInParent" && callee.IsGenericMethod && self != null)
                            {
                                var need = calleeInfo.GetGenericArguments()[0];
                                if (callee.Name == "GetComponentInChildren" && !self.StartsWith("self:")) { self = "child:" + self; } // a child carries it (Compose)
                                List<Type> list;
                                if (!needs.TryGetValue(self, out list)) { needs[self] = list = new List<Type>(); }
                                if (!list.Contains(need) && typeof(Component).IsAssignableFrom(need)) { list.Add(need); }
                                if (Tested(code, k + 1, m, typeArgs, methodArgs)) { optional.Add(self + "|" + need.FullName); }
                            }
                            else if (callee.Name == "get_gameObject" || callee.Name == "get_transform") { push = self; }
                            else if (callee.Name == "get_parent" && self != null && !self.StartsWith("parent:")) { push = "parent:" + self; }
                            else if (callee.Name == "SetActive" && self != null && code[k - 1].Key.Name.StartsWith("ldc.i4.")) { (code[k - 1].Key.Name == "ldc.i4.1" ? shown : hidden).Add(self); }
                            else if (callee.Name == "Instantiate" && callee.DeclaringType == typeof(UnityEngine.Object) && args[0] != null) { instantiated.Add(args[0]); push = args[0]; }
                            else if (self != null && (callee.DeclaringType.IsArray || callee.DeclaringType.IsGenericType && callee.DeclaringType.GetGenericTypeDefinition() == typeof(List<>)))
                            {
                                if (callee.Name == "get_Item" || callee.Name == "Get") { indexed.Add(self); push = self; }
                                if ((callee.Name == "Add" || callee.Name == "Insert" || callee.Name == "Set") && args[args.Length - 1] != null) { flows.Add(new KeyValuePair<string, string>(args[args.Length - 1], self)); }
                            }
                            if (name == "newobj" || calleeInfo != null && calleeInfo.ReturnType != typeof(void)) { stack.Push(push); }
                        }
                        else if (name == "ret" || name == "throw" || name == "calli" || name.StartsWith("br") && !name.StartsWith("brtrue") && !name.StartsWith("brfalse") || name.StartsWith("leave")) { stack.Clear(); }
                        else
                        {
                            string pops = op.StackBehaviourPop.ToString(), pushes = op.StackBehaviourPush.ToString();
                            for (int n = pops == "Pop0" ? 0 : pops.Split('_').Length; n > 0; n--) { pop(); }
                            for (int n = pushes == "Push0" ? 0 : pushes == "Push1_push1" ? 2 : 1; n > 0; n--) { stack.Push(null); }
                        }
                    }
                    catch (Exception)
                    {
                        stack.Clear();
                    }
                }
            }
        }

        foreach (var pair in needs) { pair.Value.RemoveAll(t => optional.Contains(pair.Key + "|" + t.FullName)); }
        flows = flows.Where(x => x.Key != x.Value).Distinct().ToList();
        var sources = flows.GroupBy(x => x.Value).ToDictionary(g => g.Key, g => g.Count());
        for (int pass = 0; pass < 4; pass++)
        {
            foreach (var flow in flows)
            {
                List<Type> list;
                if (instantiated.Contains(flow.Value)) { instantiated.Add(flow.Key); }
                if (shown.Contains(flow.Value)) { shown.Add(flow.Key); }
                if (hidden.Contains(flow.Value)) { hidden.Add(flow.Key); }
                if (!needs.ContainsKey(flow.Value)) { continue; }
                if (!needs.TryGetValue(flow.Key, out list)) { needs[flow.Key] = list = new List<Type>(); }
                // a place filled from several sources holds mixed objects: only the engine's and NGUI's parts go back to each
                list.AddRange(needs[flow.Value].Except(list).Where(t => sources[flow.Value] == 1 || t.Assembly != Game).ToList());
            }
        }
    }

    static string Arg(MethodBase method, int index) { return "arg:" + method.DeclaringType.FullName + "." + method.Name + ":" + index; }

    /// <summary>Whether the value just returned is only tested (== null, != null, ??, if (component)).</summary>
    static bool Tested(List<KeyValuePair<OpCode, int>> code, int k, MethodBase method, Type[] typeArgs, Type[] methodArgs)
    {
        if (k >= code.Count) { return false; }
        string name = code[k].Key.Name;
        return name == "ldnull" || name == "dup" || name.StartsWith("brtrue") || name.StartsWith("brfalse")
            || name == "call" && method.Module.ResolveMethod(code[k].Value, typeArgs, methodArgs).Name.StartsWith("op_");
    }
}
