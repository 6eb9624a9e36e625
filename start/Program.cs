// The start program plays the part of the Unity player: the scenes are not in the repository, so it composes them in
// code (Scenes.cs), loads scene 0 and runs the frames, taking the player's input as commands on standard input, one a
// line (call, set, press, tap, hold, drag, wait, pause, show, quit; see Commands). The game server's address comes from the
// environment variable GAME_SERVER (the engine stand-in sends the game's requests there).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>Registers the scenes and loads scene 0 (fresh: every object of an earlier boot is gone); runs two frames.</summary>
    public static void Boot()
    {
        EngineHost.Reset();
        Scenes.Roots.Clear();
        Commands.Quit = false;
        Scenes.Register();
        SceneManager.LoadScene(0);
        EngineHost.RunFrames(2); // the load, then the first Start (the login window opens)
    }

    public static int Main(string[] args)
    {
        Boot();
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) { lines.Add(line); }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!Commands.Quit && !lines.IsCompleted)
        {
            string line;
            if (lines.TryTake(out line, (int)(EngineHost.FrameTime * 1000)))
            {
                var reply = Commands.Run(line);
                if (!string.IsNullOrEmpty(reply)) { Console.WriteLine(reply); }
            }

            EngineHost.RunFrames(1);
        }

        return 0;
    }
}

/// <summary>The player's input, one command a line.</summary>
public static class Commands
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>Set by quit.</summary>
    public static bool Quit { get; internal set; }

    /// <summary>
    /// Runs one command and returns what it prints (null when nothing):
    /// call Type[#n].Method [args] (public method of the (n-th) active component of that type, arguments converted to its parameters),
    /// set Type[#n].field[.member...] value (a UIInput/UIToggle/UIPopupList at the end of the path gets its value set, which runs its onChange;
    /// a member may name a component on the object the path has reached, e.g. TradeBar.UIProgressBar.value),
    /// press text (the button of the newest popup with that text, its number from 1, or "close"),
    /// tap x y, hold x y seconds, drag x1 y1 x2 y2 (touches on the screen, whose frames run), wait seconds,
    /// pause seconds (the app in the background that long, then back), show, quit.
    /// </summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) { return null; }
        Func<int, float> num = i => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (words[0])
            {
                case "call": return Call(words[1], words.Skip(2).ToArray());
                case "set": return Set(words[1], string.Join(" ", words.Skip(2)));
                case "tap": EngineHost.Tap(num(1), num(2)); EngineHost.RunFrames(3); return null;
                case "hold": EngineHost.Hold(num(1), num(2), num(3)); EngineHost.RunSeconds(num(3)); EngineHost.RunFrames(3); return null;
                case "drag": EngineHost.Drag(num(1), num(2), num(3), num(4)); EngineHost.RunFrames(13); return null;
                case "wait": EngineHost.RunSeconds(num(1)); return null;
                case "pause": EngineHost.Background(num(1)); EngineHost.RunFrames(3); return null;
                case "press": return Press(string.Join(" ", words.Skip(1)));
                case "show": return Show();
                case "quit": Quit = true; return null;
                default: return "error: unknown command " + words[0];
            }
        }
        catch (Exception e)
        {
            e = e is TargetInvocationException ? e.InnerException : e;
            var at = (e.StackTrace ?? string.Empty).Split('\n')[0].Trim();
            return "error: " + e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : string.Empty);
        }
    }

    /// <summary>The first active, enabled component of that class (game classes by name, with or without namespace); Type#n: the n-th.</summary>
    public static Component Find(string typeName)
    {
        Type type;
        int hash = typeName.IndexOf('#'), n = hash < 0 ? 1 : int.Parse(typeName.Substring(hash + 1));
        typeName = hash < 0 ? typeName : typeName.Substring(0, hash);
        if (!Scenes.Types.TryGetValue(typeName, out type)) { type = Scenes.Types.Values.FirstOrDefault(t => t.FullName == typeName); }
        if (type == null) { throw new ArgumentException("no class " + typeName); }
        var found = Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<Component>(false))
            .Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled)).ElementAtOrDefault(n - 1);
        if (found == null) { throw new ArgumentException("no active " + typeName + (n > 1 ? " #" + n : string.Empty)); }
        return found;
    }

    static string Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        var component = Find(target.Substring(0, dot));
        string name = target.Substring(dot + 1);
        var method = component.GetType().GetMethods().Where(m => m.Name == name)
            .OrderBy(m => m.GetParameters().Length == args.Length ? 0 : m.GetParameters().Count(p => !p.IsOptional) <= args.Length ? 1 : 2).FirstOrDefault();
        if (method == null) { return "error: no method " + target; }
        var ps = method.GetParameters();
        var values = ps.Select((p, i) => i >= args.Length ? p.DefaultValue
            : Convert(i == ps.Length - 1 && p.ParameterType == typeof(string) ? string.Join(" ", args.Skip(i)) : args[i], p.ParameterType)).ToArray();
        var result = method.Invoke(component, values);
        if (result is IEnumerator) { ((MonoBehaviour)component).StartCoroutine((IEnumerator)result); return null; }
        return result == null || method.ReturnType == typeof(void) ? null : result.ToString();
    }

    /// <summary>Clicks a button of the newest popup: NGUI sends OnClick to the scripts of the button's object.</summary>
    static string Press(string text)
    {
        var popup = PopupManager.Instance == null ? null : PopupManager.Instance.ActivePopups.LastOrDefault(p => p);
        if (popup == null) { return "error: no popup"; }
        int number;
        var buttons = popup.Buttons.Select(b => b.GetComponent<GenericButton>()).Where(b => b != null).ToList();
        var button = text.Equals("close", StringComparison.OrdinalIgnoreCase) ? popup.CloseButton
            : int.TryParse(text, out number) ? buttons[number - 1].ButtonScript
            : buttons.Where(b => b.LabelScript.text == text || b.LabelLeftScript.text == text).Select(b => b.ButtonScript).FirstOrDefault();
        if (button == null) { return "error: no button " + text; }
        foreach (var script in button.GetComponentsInChildren<MonoBehaviour>(true).Where(x => x.gameObject == button.gameObject))
        {
            var click = script.GetType().GetMethod("OnClick", Members, null, Type.EmptyTypes, null);
            if (click != null) { click.Invoke(script, null); }
        }

        return null;
    }

    static string Set(string path, string value)
    {
        var parts = path.Split('.');
        object target = Find(parts[0]);
        for (int i = 1; i < parts.Length - 1; i++) { target = Member(target, parts[i], null, false); }
        var last = Member(target, parts[parts.Length - 1], null, false);
        if (last is UIInput || last is UIToggle || last is UIPopupList) { target = last; parts[parts.Length - 1] = "value"; }
        Member(target, parts[parts.Length - 1], value, true);
        return null;
    }

    /// <summary>Reads or writes a field or property (any visibility) of the object.</summary>
    static object Member(object target, string name, string value, bool write)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var field = t.GetField(name, Members | BindingFlags.DeclaredOnly);
            var property = field == null ? t.GetProperty(name, Members | BindingFlags.DeclaredOnly) : null;
            if (field == null && property == null) { continue; }
            if (!write) { return field != null ? field.GetValue(target) : property.GetValue(target, null); }
            if (field != null) { field.SetValue(target, Convert(value, field.FieldType)); } else { property.SetValue(target, Convert(value, property.PropertyType), null); }
            return null;
        }

        var go = target as GameObject ?? (target as Component)?.gameObject; // else a component on the object, by its class or a base class
        var part = go == null || write ? null : go.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == go && IsA(c.GetType(), name));
        if (part != null) { return part; }
        throw new ArgumentException(target.GetType().Name + " has no member " + name);
    }

    static bool IsA(Type type, string name)
    {
        return type != null && (type.Name == name || IsA(type.BaseType, name));
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) { return text; }
        if (type.IsEnum) { return Enum.Parse(type, text, true); }
        if (type == typeof(bool)) { return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase); }
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The scene and menu state, the open windows, popups, HUDs and tutorial text with the text of their active labels.</summary>
    public static string Show()
    {
        var text = new StringBuilder("scene " + SceneManager.GetActiveScene().buildIndex);
        var menu = MenuController.SP;
        if (menu == null) { return text.ToString(); }
        text.Append(", state ").Append(menu.GetState());
        foreach (var window in menu.Menus.Where(w => w && w.gameObject.activeInHierarchy)) { text.Append("\nwindow ").Append(Labels(window.parent ?? window)); }
        if (PopupManager.Instance != null)
        {
            foreach (var popup in PopupManager.Instance.ActivePopups.Where(p => p)) { text.Append("\npopup ").Append(Labels(popup.transform)); }
        }

        foreach (var hud in menu.Hud.Where(h => h && h.gameObject.activeInHierarchy)) { text.Append("\nhud ").Append(Labels(hud)); }
        foreach (var step in menu.TutorialPopUps.Where(t => t && t.gameObject.activeInHierarchy)) { text.Append("\ntutorial ").Append(Labels(step)); }
        return text.ToString();
    }

    static string Labels(Transform root)
    {
        var labels = root.GetComponentsInChildren<UILabel>(false).Where(l => l.enabled && !string.IsNullOrEmpty(l.text))
            .Select(l => l.name + "=" + l.text.Replace("\r", string.Empty).Replace("\n", " / "));
        return root.name + ": " + string.Join("; ", labels);
    }
}
