/*
 * Drives the game as a text console. Start resets the engine on a folder, registers the code-built
 * scenes, loads MainMenu and runs one frame. Run turns each typed line into a wait, a stick move,
 * a field assignment or a method call on an active component picked by type name, then runs
 * frames. Find resolves "Type#i.member" targets, and Convert turns word arguments into strings,
 * enums, vectors, scene objects or numbers. After a command the name and text of each Text
 * component on an active object is returned, so the output shows the screen's labels. An exception
 * in a command comes back as a one-line error instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Does what Unity's player does with the game: loads MainMenu, runs frames, and turns typed
/// commands into the clicks, stick moves and engine messages that the scripts answer.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Console.Write(Start(Application.dataPath));
        // Reads commands until input ends or a script sets Engine.quitting; quitting also cuts a
        // long wait short in Run.
        string line;
        while (!Engine.quitting && (line = Console.ReadLine()) != null) Console.Write(Run(line));
    }

    /// <summary>Loads MainMenu with the progress and settings kept in folder.</summary>
    public static string Start(string folder)
    {
        Engine.Reset(folder);
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        return Texts();
    }

    /// <summary>Runs one command, then a frame (or the frames of a wait); gives the active texts.</summary>
    public static string Run(string line)
    {
        // Split(' ', 2) keeps everything after the first space as one argument string: "Type.field
        // = 3" gives the target "Type.field" and the rest "= 3".
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        int frames = 1;
        try
        {
            // Seconds become frames at the target rate, at least one: "wait 0.5" at 60 frames per
            // second runs 30 frames. While targetFrameRate is still -1 the product is negative, so
            // the wait runs a single frame.
            if (words[0] == "wait") frames = Math.Max(1, (int)(Number(rest) * Application.targetFrameRate));
            else if (words[0] == "axis")
            {
                // Takes two numbers, horizontal then vertical; with fewer than two, stick[1]
                // throws and the command is reported as an error.
                float[] stick = rest.Split(' ').Select(Number).ToArray();
                CrossPlatformInputManager.SetAxis("Horizontal", stick[0]);
                CrossPlatformInputManager.SetAxis("Vertical", stick[1]);
            }
            else if (rest.StartsWith("= ")) Set(words[0], rest.Substring(2).Trim());
            else if (words[0].Length > 0) Call(words[0], rest);
            // Frames run after a set or call too, so Start and Update see the change within the
            // same command; quitting stops the loop early.
            for (int i = 0; i < frames && !Engine.quitting; i++) Engine.Frame();
        }
        catch (Exception e)
        {
            // Reflection wraps exceptions from invoked methods in TargetInvocationException, so
            // the inner message is the one shown. The frames after a failure are skipped and no
            // texts are returned.
            return "error: " + (e.InnerException ?? e).Message + "\n";
        }
        return Texts();
    }

    /// <summary>
    /// Gives one "object name: text" line per Text component on an active object, in creation
    /// order. This is all a command outputs besides lines the scripts print themselves.
    /// </summary>
    static string Texts()
    {
        var text = new StringBuilder();
        foreach (Text t in Engine.Active(typeof(Text)).Cast<Text>()) text.Append(t.name + ": " + t.text + "\n");
        return text.ToString();
    }

    static void Call(string target, string rest)
    {
        Component c = Find(target, out string name);
        string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // When any argument is given, a one-parameter method is tried first and gets the whole
        // rest as one string: "Type.Say hello world" passes "hello world". With no argument a
        // parameterless method is looked up. Only if that fails is a method taking one parameter
        // per word used.
        MethodInfo m = Engine.Method(c.GetType(), name, Math.Min(args.Length, 1)) ?? Engine.Method(c.GetType(), name, args.Length)
            ?? throw new ArgumentException($"{c.GetType().Name} has no {name} for {args.Length} arguments");
        ParameterInfo[] ps = m.GetParameters();
        if (ps.Length == 1) args = new[] { rest };
        // Each word is converted to its parameter's type; a non-null return value is printed as
        // "name: value".
        object result = m.Invoke(c, ps.Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
        if (result != null) Console.WriteLine($"{name}: {result}");
    }

    /// <summary>
    /// Fields win over properties of the same name, private ones included. A Slider or Dropdown
    /// held by the member is kept and only its value is changed. A list of particle hits gets one
    /// more hit at the given point instead of being replaced.
    /// </summary>
    static void Set(string target, string value)
    {
        Component c = Find(target, out string name);
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        FieldInfo f = c.GetType().GetField(name, all);
        PropertyInfo p = f == null ? c.GetType().GetProperty(name, all) : null;
        if (f == null && p == null) throw new ArgumentException($"{c.GetType().Name} has no {name}");
        object current = f != null ? f.GetValue(c) : p.GetValue(c);
        if (current is Slider slider) slider.value = Number(value);
        else if (current is Dropdown dropdown) dropdown.value = int.Parse(value);
        else if (current is List<ParticleCollisionEvent> hits) hits.Add(new ParticleCollisionEvent { intersection = (Vector3)Convert(value, typeof(Vector3)) });
        else if (f != null) f.SetValue(c, Convert(value, f.FieldType));
        else p.SetValue(c, Convert(value, p.PropertyType));
    }

    /// <summary>Type.member or Type#i.member: the first (or i-th) active component of the type.</summary>
    static Component Find(string target, out string member)
    {
        // Type names are matched by simple name across the game's assembly and the engine's, and
        // the first match wins. "Slider#1.value" takes the second active Slider; without "#i" the
        // first is used.
        int dot = target.IndexOf('.');
        if (dot < 0) throw new ArgumentException("unknown command " + target);
        member = target.Substring(dot + 1);
        string[] typeAndIndex = target.Substring(0, dot).Split('#');
        Type type = new[] { typeof(MainMenu).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == typeAndIndex[0] && typeof(Component).IsAssignableFrom(t))
            ?? throw new ArgumentException("no component type " + typeAndIndex[0]);
        int index = typeAndIndex.Length > 1 ? int.Parse(typeAndIndex[1]) : 0;
        // An index past the number of active components of that type gives this error rather than
        // null.
        return Engine.Active(type).ElementAtOrDefault(index) ?? throw new ArgumentException($"no active {target.Substring(0, dot)}");
    }

    /// <summary>
    /// Collision, GameObject and component arguments name an active object found with
    /// GameObject.Find; for a component the object's component of the parameter's type is passed.
    /// Anything else goes through ChangeType with the invariant culture, so "0.5" parses the same
    /// on any machine.
    /// </summary>
    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (type.IsEnum) return Enum.Parse(type, value);
        if (type == typeof(Vector3))
        {
            // Needs three space-separated numbers; extra ones are ignored.
            float[] v = value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        if (type == typeof(Collision)) return new Collision(Named(value));
        if (type == typeof(GameObject)) return Named(value);
        if (typeof(Component).IsAssignableFrom(type)) return Named(value).GetComponent(type);
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    static GameObject Named(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
