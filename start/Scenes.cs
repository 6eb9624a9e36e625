// Part of the start program (see Program.cs): the game's two scenes, composed in code since the scene files are not
// in the repository. A scene file holds the objects, their components and the references set in the editor; here the
// objects and components are placed by name, and the references are set from what the code does with them: a field
// whose object the code asks GetComponent<T>() of gets an object carrying T, a field the code instantiates is a
// prefab (kept under an inactive holder, so only its copies run), an array the code indexes gets placeholder entries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

/// <summary>Builds scene 0 (loading and login) and scene 1 (the base).</summary>
public static class Scenes
{
    /// <summary>The windows MenuController switches, in MenuStates order from login (Menus[state - 1]).</summary>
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

    /// <summary>The prefab arrays indexed by the model ids of the server's data: size, component, layer of the collider.</summary>
    static readonly string[][] Models =
    {
        new[] { "BuildingPrefabs", "30", "AbstractBuilding", "Building" }, new[] { "BuildingSitePrefabs", "10", "AbstractBuilding", "Building" },
        new[] { "WallCornerPrefabs", "22", "AbstractBuilding", "Building" }, new[] { "WallCrossPrefabs", "22", "AbstractBuilding", "Building" },
        new[] { "WallTPiecesPrefabs", "22", "AbstractBuilding", "Building" }, new[] { "DestroyedPrefabs", "10", "DestroyedBuilding", null },
        new[] { "UnitPrefabs", "20", "AbstractCharacter", "Unit" }, new[] { "SpellPrefabs", "20", "AbstractSpell", null },
        new[] { "ObstaclePrefabs", "20", "AbstractObstacles", "Obstacle" },
    };

    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Assembly Game = typeof(Loader).Assembly;
    static readonly MethodInfo AddScene = typeof(EngineHost).GetMethod("AddSceneComponent"), GetOne = typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes);
    static readonly Dictionary<Type, Component> Placed = new Dictionary<Type, Component>();
    static readonly List<Component> Fresh = new List<Component>();
    static Dictionary<string, List<Type>> needs;
    static HashSet<string> instantiated, indexed;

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

    /// <summary>Scene 0: MainControl (Loader and the controls), UI Root (2D) (menus, HUDs, popups), Scripts (network, data); all three are kept.</summary>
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
        var menu = ui.GetComponent<MenuController>();
        menu.Menus = Windows.Split(' ').Select(w => Place(Child(ui.transform, w), w).transform).ToArray();
        menu.Hud = Huds.Select((h, i) => Place(Child(ui.transform, ((MenuController.HUDElelements)i).ToString()), h).transform).ToArray();
        Place(Child(ui.transform, "FinishBuildingWindow"), "FinishBuildingWindow");
        Place(Child(ui.transform, "TutorialInfo"), "TutorialInfo");
        Place(Child(ui.transform, "TutorialChangeName"), "TutorialChangeName");
        Place(Child(menu.Menus[(int)MenuController.MenuStates.settings - 1], "ChangeNameWindow"), "ChangeNameWindow");
        var popups = ui.GetComponent<PopupManager>();
        var holder = Holder(popups.transform);
        popups.PopupPrefabs = new List<Popup> { (Popup)Make(holder, "Popup", typeof(Popup), null, 1),
            (Popup)Make(holder, "LevelUpPopup", typeof(Popup), new List<Type> { typeof(LevelUpPopUp) }, 1) };
        Place(Root("MainControl"), "Loader NetworkController Restarter SoundController TimerController PlayerPrefStorage Translation PaymentController");
        Finish();
        foreach (var hud in menu.Hud) { hud.gameObject.SetActive(false); }
        var login = (LoginWindow)Placed[typeof(LoginWindow)];
        login.ServerChoice.items.AddRange(new[] { "DEV", "LIVE", "LOCAL" });
        login.ServerChoice.onChange.Add(new EventDelegate(login, "OnValueChange"));
        login.DeviceId.onChange.Add(new EventDelegate(login, "ToogleDeviceId"));
        var messages = (MessageWindow)Placed[typeof(MessageWindow)];
        messages.AllFriends.onChange.Add(new EventDelegate(messages, "OnChanceSendMessageToAllFriends"));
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
        Place(camera, "CameraController");
        var controllers = Place(Root("Controllers"), "BuildingController ClickController FightingCharacterController FightingSpellController "
            + "ObstacleController CitizenSpawnController TutorialController QuestController TouchControls PaymentPreviewController");
        Root("Buildings");
        Root("Citizen");
        Ground("Floor", "Floor", true);
        Ground("CameraMovement", "CameraMovement", true);
        var fighting = controllers.GetComponent<FightingCharacterController>();
        if (fighting != null) { fighting.UnitLandingPlace = Ground("UnitLandingPlace", "LandingPlace", false); }
        foreach (var c in Fresh.ToArray())
        {
            foreach (var m in Models)
            {
                var f = c.GetType().GetField(m[0]);
                Type type;
                if (f == null || !Types.TryGetValue(m[2], out type)) { continue; }
                var holder = Holder(c.transform);
                var array = Array.CreateInstance(f.FieldType.GetElementType(), int.Parse(m[1]));
                for (int i = 0; i < array.Length; i++)
                {
                    var go = Child(holder, m[0] + i);
                    var main = Add(go, type, 1);
                    var model = main.GetType().GetField("Model");
                    if (model != null && model.GetValue(main) == null) { model.SetValue(main, Child(go.transform, "Model").transform); }
                    var box = model != null ? ((Transform)model.GetValue(main)).gameObject : go;
                    if (m[3] != null) { (box.GetComponent<BoxCollider>() ?? box.AddComponent<BoxCollider>()).gameObject.layer = LayerMask.NameToLayer(m[3]); }
                    array.SetValue(f.FieldType.GetElementType() == typeof(GameObject) ? (object)go : go.transform, i);
                }

                f.SetValue(c, array);
            }
        }

        Finish();
    }

    static void Begin()
    {
        Roots.RemoveAll(r => !r);
        foreach (var t in Placed.Keys.ToArray()) { if (!Placed[t]) { Placed.Remove(t); } }
        Fresh.Clear();
        if (needs == null) { Scan(); }
    }

    /// <summary>Fills the references of the placed components (depth 0); the engine fills what is left.</summary>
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
        var t = owner.Find("Prefabs");
        if (t == null) { t = Child(owner, "Prefabs").transform; t.gameObject.SetActive(false); }
        return t;
    }

    /// <summary>A box of 200 x 200 tiles whose top is the ground (y = 0), on the layer the ray casts look for.</summary>
    static GameObject Ground(string name, string layer, bool active)
    {
        var go = Root(name);
        go.layer = LayerMask.NameToLayer(layer);
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(25, -0.5f, 25);
        box.size = new Vector3(200, 1, 200);
        go.SetActive(active);
        return go;
    }

    /// <summary>Adds the named game components to the object; references of their types point to them.</summary>
    static GameObject Place(GameObject go, string names)
    {
        foreach (var name in names.Split(' '))
        {
            Type t;
            if (!Types.TryGetValue(name, out t)) { Console.WriteLine("[start] no class " + name); continue; }
            Placed[t] = Add(go, t, -1);
        }

        return go;
    }

    /// <summary>AddSceneComponent for game classes (with what the code takes from the component's own object), else AddComponent.</summary>
    static Component Add(GameObject go, Type t, int depth)
    {
        if (t.IsAbstract || t.IsInterface || t == typeof(Transform)) { return null; }
        var have = (Component)GetOne.MakeGenericMethod(t).Invoke(go, null);
        if (have != null) { return have; }
        if (t.Assembly != Game) { return go.AddComponent(t); }
        var c = (Component)AddScene.MakeGenericMethod(t).Invoke(null, new object[] { go });
        for (var b = t; b.Assembly == Game; b = b.BaseType) { foreach (var n in Needs("self:" + b.FullName)) { Add(go, n, depth); } }
        if (depth >= 0) { Compose(c, depth); } else { Fresh.Add(c); }
        return c;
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
    static void Compose(Component c, int depth)
    {
        if (depth > 4) { return; }
        for (var t = c.GetType(); t.Assembly == Game; t = t.BaseType)
        {
            foreach (var f in t.GetFields(All))
            {
                if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) { continue; }
                string key = Key(f);
                var need = Needs(key);
                bool prefab = instantiated.Contains(key);
                Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : null;
                if (et != null && typeof(UnityEngine.Object).IsAssignableFrom(et))
                {
                    if (!indexed.Contains(key) && !prefab) { continue; }
                    bool cheap = et != typeof(GameObject) && !typeof(Component).IsAssignableFrom(et);
                    var a = Array.CreateInstance(et, cheap || depth == 0 ? 16 : 4);
                    var parent = prefab ? Holder(c.transform) : c.transform;
                    for (int i = 0; i < a.Length; i++) { a.SetValue(Make(parent, f.Name + i, et, need, depth + 1), i); }
                    f.SetValue(c, a);
                }
                else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    var target = ft.Assembly == Game ? ft : (ft == typeof(GameObject) || ft == typeof(Transform)) && need.Count == 1 && need[0].Assembly == Game ? need[0] : null;
                    Component p;
                    if (target != null && Placed.TryGetValue(target, out p) && p)
                    {
                        f.SetValue(c, ft == typeof(GameObject) ? (object)p.gameObject : ft == typeof(Transform) ? p.transform : p);
                        continue;
                    }

                    bool single = new[] { "SP", "Instance" }.Any(n => ft.GetField(n, BindingFlags.Static | BindingFlags.Public) != null);
                    f.SetValue(c, Make(prefab || single ? Holder(c.transform) : c.transform, f.Name, ft, need, depth + 1));
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
                {
                    f.SetValue(c, Make(c.transform, f.Name, ft, need, depth + 1));
                }
            }
        }
    }

    static string Key(FieldInfo f) { return f.DeclaringType.FullName + "::" + f.Name; }

    static List<Type> Needs(string key)
    {
        List<Type> list;
        return needs.TryGetValue(key, out list) ? list : new List<Type>();
    }

    /// <summary>
    /// Reads the game's code (IL) once, following the values loaded from fields through locals, array and list
    /// elements, .gameObject/.transform and Instantiate: what GetComponent&lt;T&gt;() asks of a field's object (not when the
    /// result is only tested against null), which fields are instantiated, which arrays are indexed.
    /// </summary>
    static void Scan()
    {
        needs = new Dictionary<string, List<Type>>();
        instantiated = new HashSet<string>();
        indexed = new HashSet<string>();
        var ops = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);
        var alias = new Dictionary<string, string>();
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
                    short v = il[i++];
                    if (v == 0xFE) { v = (short)(0xFE00 | il[i++]); }
                    OpCode op = ops[v];
                    var ot = op.OperandType;
                    int size = ot == OperandType.InlineNone ? 0 : ot == OperandType.ShortInlineBrTarget || ot == OperandType.ShortInlineI || ot == OperandType.ShortInlineVar ? 1
                        : ot == OperandType.InlineVar ? 2 : ot == OperandType.InlineI8 || ot == OperandType.InlineR ? 8
                        : ot == OperandType.InlineSwitch ? 4 + 4 * BitConverter.ToInt32(il, i) : 4;
                    code.Add(new KeyValuePair<OpCode, int>(op, size == 1 ? il[i] : size == 2 ? BitConverter.ToUInt16(il, i) : size >= 4 ? BitConverter.ToInt32(il, i) : 0));
                    i += size;
                }

                Type[] ta = type.IsGenericType ? type.GetGenericArguments() : null, ma = m.IsGenericMethod ? m.GetGenericArguments() : null;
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
                        if (name == "ldarg.0") { stack.Push(m.IsStatic ? null : "self:" + type.FullName); }
                        else if (name.StartsWith("ldloc") && !name.StartsWith("ldloca")) { stack.Push(slot < locals.Length ? locals[slot] : null); }
                        else if (name.StartsWith("stloc")) { var v = pop(); if (slot < locals.Length) { locals[slot] = v; } }
                        else if (name == "ldfld" || name == "ldsfld" || name == "stfld")
                        {
                            var f = m.Module.ResolveField(arg, ta, ma);
                            string key = Key(f), a;
                            if (name == "stfld") { var v = pop(); pop(); if (f.Name.StartsWith("<") && v != null) { alias[key] = v; } continue; }
                            if (name == "ldfld") { pop(); }
                            var ft = f.FieldType;
                            bool objects = typeof(UnityEngine.Object).IsAssignableFrom(ft) || ft.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(ft.GetElementType())
                                || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(UnityEngine.Object).IsAssignableFrom(ft.GetGenericArguments()[0]);
                            stack.Push(f.Name == "<>4__this" ? "self:" + ft.FullName : alias.TryGetValue(key, out a) ? a : objects ? key : null);
                        }
                        else if (name.StartsWith("ldelem")) { pop(); var v = pop(); if (v != null) { indexed.Add(v); } stack.Push(v); }
                        else if (name == "castclass" || name == "isinst" || name == "unbox.any") { }
                        else if (name == "dup") { stack.Push(stack.Count > 0 ? stack.Peek() : null); }
                        else if (name == "call" || name == "callvirt" || name == "newobj")
                        {
                            var mb = m.Module.ResolveMethod(arg, ta, ma);
                            var args = new string[mb.GetParameters().Length];
                            for (int j = args.Length - 1; j >= 0; j--) { args[j] = pop(); }
                            string self = !mb.IsStatic && name != "newobj" ? pop() : null, push = null;
                            var mi = mb as MethodInfo;
                            if (mb.Name.StartsWith("GetComponent") && mb.Name != "GetComponentInParent" && mb.IsGenericMethod && self != null && !Tested(code, k + 1, m, ta, ma))
                            {
                                var need = mi.GetGenericArguments()[0];
                                List<Type> list;
                                if (!needs.TryGetValue(self, out list)) { needs[self] = list = new List<Type>(); }
                                if (!list.Contains(need) && typeof(Component).IsAssignableFrom(need)) { list.Add(need); }
                            }
                            else if (mb.Name == "get_gameObject" || mb.Name == "get_transform") { push = self; }
                            else if (mb.Name == "Instantiate" && mb.DeclaringType == typeof(UnityEngine.Object) && args[0] != null) { instantiated.Add(args[0]); push = args[0]; }
                            else if (mb.Name == "get_Item" && self != null && mb.DeclaringType.IsGenericType && mb.DeclaringType.GetGenericTypeDefinition() == typeof(List<>)) { indexed.Add(self); push = self; }
                            if (name == "newobj" || mi != null && mi.ReturnType != typeof(void)) { stack.Push(push); }
                        }
                        else if (name == "ret" || name == "throw" || name == "calli" || name.StartsWith("br") && !name.StartsWith("brtrue") && !name.StartsWith("brfalse") || name.StartsWith("leave")) { stack.Clear(); }
                        else
                        {
                            string p = op.StackBehaviourPop.ToString(), q = op.StackBehaviourPush.ToString();
                            for (int n = p == "Pop0" ? 0 : p.Split('_').Length; n > 0; n--) { pop(); }
                            for (int n = q == "Push0" ? 0 : q == "Push1_push1" ? 2 : 1; n > 0; n--) { stack.Push(null); }
                        }
                    }
                    catch (Exception)
                    {
                        stack.Clear();
                    }
                }
            }
        }
    }

    /// <summary>Whether the value just returned is only tested (== null, != null, ??, if (component)).</summary>
    static bool Tested(List<KeyValuePair<OpCode, int>> code, int k, MethodBase m, Type[] ta, Type[] ma)
    {
        if (k >= code.Count) { return false; }
        string name = code[k].Key.Name;
        return name == "ldnull" || name == "dup" || name.StartsWith("brtrue") || name.StartsWith("brfalse")
            || name == "call" && m.Module.ResolveMethod(code[k].Value, ta, ma).Name.StartsWith("op_");
    }
}
