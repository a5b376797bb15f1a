// The start: does Unity's part for the game's scripts. It registers the scenes and assets, loads the
// first scene, runs the player loop and takes typed commands from standard input (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Main feeds each line of standard input to Run; Run picks a command by its first word, finds
/// objects by name with Find, resolves TYPE.MEMBER paths with SplitPath, and turns argument words
/// into typed values with Convert before running EngineHost frames.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Sets the invariant culture for the whole process, so number parsing and formatting in
        // the game's scripts, not only here, do not depend on the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var scene = args.Length > 0 ? args[0] : "Intro";
        // The screen size is set only when both width and height follow the scene name; a
        // non-number throws before any scene is loaded.
        if (args.Length > 2)
        {
            EngineHost.SetScreen(int.Parse(args[1]), int.Parse(args[2]));
        }
        Start(scene);
        string line;
        // The quit flag is checked before each read, so a quit request raised during a command's
        // frames ends the loop before the next line is read; end of input (null) ends it too.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // The line is trimmed, so " quit " also stops; "quit" never reaches Run.
            if (line.Trim() == "quit")
            {
                break;
            }
            Run(line);
        }
        // Reached on every way out of the loop: quit flag, "quit" or end of input.
        EngineHost.Quit();
        return 0;
    }

    /// <summary>Registers the scenes and assets and loads the first scene.</summary>
    public static void Start(string scene)
    {
        // Scenes.RegisterAll creates the player assets and registers each scene builder under a
        // name, and LoadScene is then given one of those names.
        Assets.RegisterAll();
        Scenes.RegisterAll();
        SceneManager.LoadScene(scene);
        // One frame runs before the first command is read, so the loaded scene has had a frame
        // when input starts.
        EngineHost.Frame();
    }

    /// <summary>Runs one typed command, then the frames it asks for (one when it names none). A command acts as input
    /// inside a frame does in Unity: what it destroys is gone before the next frame.</summary>
    public static void Run(string line)
    {
        var words = Split(line);
        // A blank line runs no command and no frame.
        if (words.Count == 0)
        {
            return;
        }
        // A missing argument makes rest[0] or rest[1] throw; the catch below reports it as
        // "command failed".
        var rest = words.Skip(1).ToList();
        try
        {
            switch (words[0])
            {
                // wait and frames run their own frames and return, skipping the extra frame at the
                // end; e.g. "wait 0.5" only calls RunFor(0.5).
                case "wait": EngineHost.RunFor(Parse<float>(rest[0])); return;
                case "frames": EngineHost.RunFrames(Parse<int>(rest[0])); return;
                // "key LeftShift+A" splits at '+' and parses each name case-insensitively into a
                // KeyCode, and all of them are pressed in one call.
                case "key": EngineHost.PressKeys(rest[0].Split('+').Select(k => Enum.Parse<KeyCode>(k, true)).ToArray()); break;
                // click sends a submit event, not a pointer click, to the named active object.
                case "click": ExecuteEvents.Execute(Find(rest[0]), new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler); break;
                case "enter": ExecuteEvents.Execute(Find(rest[0]), new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler); break;
                case "exit": ExecuteEvents.Execute(Find(rest[0]), new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler); break;
                case "select": EventSystem.current.SetSelectedGameObject(Find(rest[0])); break;
                case "type":
                    var field = Find(rest[0]).GetComponent<TMP_InputField>();
                    // Split drops empty words, so runs of spaces in the typed text become single
                    // spaces.
                    field.text = string.Join(" ", rest.Skip(1));
                    // onEndEdit is invoked by hand so listeners react as if editing had finished.
                    field.onEndEdit.Invoke(field.text);
                    break;
                // Print skips null, so void methods and started coroutines print nothing.
                case "call": Print(Call(rest[0], rest.Skip(1).ToList())); break;
                case "set": Set(rest[0], rest[1]); break;
                case "print": Console.WriteLine(rest[0] + " = " + Format(Get(rest[0]))); break;
                case "screen": EngineHost.SetScreen(Parse<int>(rest[0]), Parse<int>(rest[1])); break;
                case "mouse": EngineHost.SetMouse(new Vector3(Parse<float>(rest[0]), Parse<float>(rest[1]), 0)); break;
                case "tap":
                    EngineHost.SetMouse(new Vector3(Parse<float>(rest[0]), Parse<float>(rest[1]), 0));
                    EngineHost.MouseDown(0);
                    break;
                case "wheel": EngineHost.Wheel(Parse<float>(rest[0])); break;
                // An unknown command returns without running a frame.
                default: Console.WriteLine("unknown command: " + words[0]); return;
            }
        }
        catch (Exception e)
        {
            // method.Invoke wraps a called method's exception in a TargetInvocationException, so
            // the inner message is shown; the loop goes on and the frame below still runs.
            Console.WriteLine("command failed: " + line + ": " + (e.InnerException ?? e).Message);
        }
        // Input state is ended before the frame that follows every handled or failed command.
        EngineHost.EndInputFrame();
        EngineHost.Frame();
    }

    #region Commands
    private static GameObject Find(string name)
    {
        // GameObject.Find sees only active objects.
        return GameObject.Find(name) ?? throw new ArgumentException("no active object named " + name);
    }

    private static Type FindType(string name)
    {
        return AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(name))
            .FirstOrDefault(t => t != null) ?? throw new ArgumentException("no type " + name);
    }

    /// <summary>Splits "TYPE.MEMBER[.MEMBER...]" at the longest type name that exists.</summary>
    private static (Type type, string[] members) SplitPath(string path)
    {
        // "UnityEngine.Time.timeScale" tries "UnityEngine.Time" first, finds it and leaves
        // ["timeScale"]; since i stops at 1, at least one member always remains, and a name must
        // carry its namespace to be found.
        var parts = path.Split('.');
        for (int i = parts.Length - 1; i > 0; i--)
        {
            var name = string.Join(".", parts.Take(i));
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type != null)
            {
                return (type, parts.Skip(i).ToArray());
            }
        }
        // A path with no dot, or with no known type before its last part, ends here.
        throw new ArgumentException("no type in " + path);
    }

    /// <summary>The first active component of the type, else an inactive one (a button may call a hidden panel), for members that are not static;
    /// for a ScriptableObject type, the asset a screen would be handed: the first one, else a new one.</summary>
    private static object Target(Type type)
    {
        // Matching uses IsInstanceOfType, so an object of a subclass also counts; the inactive
        // fallback calls the generic FindObjectOfType(bool) through reflection with true; a type
        // that is neither a Component nor a ScriptableObject yields null, which callers report as
        // "no active".
        return typeof(Component).IsAssignableFrom(type)
            ? UnityEngine.Object.FindObjectsOfType<Component>().FirstOrDefault(type.IsInstanceOfType)
                ?? typeof(UnityEngine.Object).GetMethod("FindObjectOfType", new[] { typeof(bool) }).MakeGenericMethod(type).Invoke(null, new object[] { true })
            : typeof(ScriptableObject).IsAssignableFrom(type)
                ? UnityEngine.Object.FindObjectsOfType<ScriptableObject>().FirstOrDefault(type.IsInstanceOfType)
                    ?? typeof(ScriptableObject).GetMethod("CreateInstance", Type.EmptyTypes).MakeGenericMethod(type).Invoke(null, null)
                : null;
    }

    private static object Call(string path, List<string> args)
    {
        var (type, members) = SplitPath(path);
        // Candidates are public methods of that name, static or instance, including inherited
        // statics, whose argument count lies between the required and the total parameter count;
        // M(int a, int b = 2) matches one or two words.
        var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy)
            .Where(m => m.Name == members[0] && m.GetParameters().Count(p => !p.IsOptional) <= args.Count && m.GetParameters().Length >= args.Count)
            .ToList();
        if (methods.Count == 0)
        {
            throw new ArgumentException("no method " + path + " taking " + args.Count + " arguments");
        }
        Exception last = null;
        // Each candidate is tried in turn; the first whose words all convert is invoked, and a
        // conversion failure moves on to the next while keeping its exception.
        foreach (var method in methods)
        {
            object[] values;
            try
            {
                var parameters = method.GetParameters();
                // Parameters without a word take their declared default value.
                values = parameters.Select((p, i) => i < args.Count ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            }
            catch (Exception e)
            {
                last = e;
                continue;
            }
            // The target is looked up only for an instance method, after its arguments have
            // converted; exceptions from Invoke are not caught here and go to Run.
            var target = method.IsStatic ? null : Target(type) ?? throw new ArgumentException("no active " + type.Name);
            var result = method.Invoke(target, values);
            // A coroutine runs on its component, else (an asset's) on the first active script, as the calling screen would run it.
            if (result is IEnumerator routine && (target as MonoBehaviour ?? Target(typeof(MonoBehaviour))) is MonoBehaviour behaviour)
            {
                behaviour.StartCoroutine(routine);
                return null;
            }
            // A void method returns null from Invoke as well, and null is returned for it
            // explicitly.
            return method.ReturnType == typeof(void) ? null : result;
        }
        // Reached only when every candidate failed to convert its arguments; the last such error
        // is rethrown.
        throw last;
    }

    /// <summary>
    /// Only public static properties or fields are set, a property winning over a field of the same
    /// name; members after the first are ignored.
    /// </summary>
    private static void Set(string path, string value)
    {
        var (type, members) = SplitPath(path);
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        var property = type.GetProperty(members[0], flags);
        if (property != null)
        {
            property.SetValue(null, Convert(value, property.PropertyType));
            return;
        }
        var field = type.GetField(members[0], flags) ?? throw new ArgumentException("no static member " + path);
        field.SetValue(null, Convert(value, field.FieldType));
    }

    /// <summary>
    /// The first member is looked up as static, else on Target's instance; each later member is an
    /// instance member of the previous value.
    /// </summary>
    private static object Get(string path)
    {
        var (type, members) = SplitPath(path);
        object value = null;
        bool first = true;
        foreach (var member in members)
        {
            // Example "T.a.b": a is looked up as static on T, then b as an instance member of a's
            // value.
            var flags = BindingFlags.Public | (first ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);
            var property = type.GetProperty(member, flags);
            var field = type.GetField(member, flags);
            if (first && property == null && field == null)
            {
                value = Target(type) ?? throw new ArgumentException("no active " + type.Name);
                flags = BindingFlags.Public | BindingFlags.Instance;
                property = type.GetProperty(member, flags);
                field = type.GetField(member, flags);
            }
            if (property == null && field == null)
            {
                throw new ArgumentException("no member " + member + " in " + type.Name);
            }
            // For a static member the value is still null here, which GetValue accepts as the
            // target.
            value = property != null ? property.GetValue(value) : field.GetValue(value);
            if (value == null)
            {
                // A null anywhere along the path ends the walk with null instead of throwing.
                return null;
            }
            // The runtime type is used, so members declared only on a subclass are reachable.
            type = value.GetType();
            first = false;
        }
        return value;
    }
    #endregion

    #region Values
    /// <summary>
    /// The cast unboxes the object Convert returns for value types such as int and float.
    /// </summary>
    private static T Parse<T>(string text) => (T)Convert(text, typeof(T));

    private static object Convert(string text, Type type)
    {
        // One matching pair of single or double quotes is stripped: "'a b'" becomes a b; a lone
        // quote character is left as it is.
        if (text.Length > 1 && (text[0] == '\'' || text[0] == '"') && text[text.Length - 1] == text[0])
        {
            text = text.Substring(1, text.Length - 2);
        }
        if (type == typeof(string)) return text;
        // Enum names are matched case-insensitively; Enum.Parse also accepts a number.
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(bool)) return bool.Parse(text);
        if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(double)) return double.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(long)) return long.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(Vector3))
        {
            // "(1,2,3)" or "1,2,3" both work; since Run splits at spaces, "(1, 2, 3)" must be
            // quoted; fewer than three numbers throws.
            var v = text.Trim('(', ')').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            var go = Find(text);
            // Unity objects are named by their active GameObject; for a component type,
            // GetComponent returns null when the object has none.
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }
        // Any other type is read as JSON; Split keeps a braced or bracketed text together as one
        // word.
        return JsonConvert.DeserializeObject(text, type);
    }

    private static void Print(object value)
    {
        if (value != null)
        {
            Console.WriteLine(Format(value));
        }
    }

    private static string Format(object value)
    {
        if (value == null) return "null";
        if (value is string s) return s;
        // A string is caught before IEnumerable, since a string is itself an IEnumerable of
        // characters; nesting recurses, so [[1,2],[3]] prints as "[[1, 2], [3]]".
        if (value is IEnumerable items) return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>Splits at spaces; a quoted text or a JSON object or array stays one word.</summary>
    private static List<string> Split(string line)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        // depth counts open braces and brackets; quotes start a quoted text only at depth 0, and
        // brackets inside quotes are not counted; quote and bracket characters stay in the word.
        int depth = 0;
        char quote = '\0';
        foreach (var c in line.Trim())
        {
            if (quote != '\0')
            {
                if (c == quote) quote = '\0';
            }
            else if ((c == '\'' || c == '"') && depth == 0) quote = c;
            else if (c == '{' || c == '[') depth++;
            else if (c == '}' || c == ']') depth--;
            else if (c == ' ' && depth == 0)
            {
                // Only a space splits, and repeated spaces give no empty words.
                if (word.Length > 0) words.Add(word.ToString());
                word.Clear();
                continue;
            }
            word.Append(c);
        }
        // The final word has no trailing space and is added here.
        if (word.Length > 0) words.Add(word.ToString());
        return words;
    }
    #endregion
}
