// The start: registers the scenes, loads the one named on the command line, runs frames and reads typed
// commands from standard input (results on standard output, logs on standard error).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Without an argument the scene named or numbered "0" is loaded.
        Start.Scene(args.Length > 0 ? args[0] : "0");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // "quit" ends the loop here, before Commands.Run sees it; end of input ends it too.
            if (line.Trim() == "quit")
                break;
            Console.Write(Commands.Run(line));
            // Each result is flushed at once, so a program driving this through a pipe can read it
            // before sending the next line.
            Console.Out.Flush();
        }
    }
}

public static class Start
{
    static bool registered;

    public static void Register()
    {
        // Scene calls this on every load, including the "load" command; the flag keeps the scenes
        // from being registered twice.
        if (registered)
            return;
        registered = true;
        EngineHost.RegisterScene(0, "splash", OtherScenes.Splash);
        EngineHost.RegisterScene(1, "intro", OtherScenes.Intro);
        // Scenes 2 and 4 build the same scene and differ only in the flag passed to Build.
        EngineHost.RegisterScene(2, "main", () => MainScene.Build(false));
        EngineHost.RegisterScene(3, "generator_croises", OtherScenes.Generator);
        EngineHost.RegisterScene(4, "capture", () => MainScene.Build(true));
    }

    // Registers the scenes once, starts afresh (objects, time, preferences from file) and loads the scene.
    public static void Scene(string nameOrIndex)
    {
        Register();
        EngineHost.Reset();
        EngineHost.LoadScene(nameOrIndex);
        // Runs FramesAfter (3) frames so the new scene has started before the next command.
        Commands.Frames(Commands.FramesAfter);
    }
}

public static class Commands
{
    public const int FramesAfter = 3;
    const int MoveFrames = 10;

    // Runs one typed command and returns what it prints.
    public static string Run(string line)
    {
        // A null separator splits on any whitespace, and RemoveEmptyEntries drops the empty parts,
        // so "click   a" gives two parts.
        var a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
            return "";
        try
        {
            string r = Do(a[0], a);
            // "screen" only reads the tree, and "load" already ran its frames in Start.Scene. A
            // command that throws runs no frames.
            if (a[0] != "screen" && a[0] != "load")
                Frames(FramesAfter);
            return r;
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException)
        {
            // A missing argument, an unparsable number or an unknown path prints only its message,
            // with no stack trace.
            return e.Message + "\n";
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            return "error: " + e.Message + "\n";
        }
    }

    static string Do(string cmd, string[] a)
    {
        switch (cmd)
        {
            case "screen":
                return Screen(a.Length > 1 ? Arg(a, 1) : null);
            case "click":
            {
                var go = Find(Arg(a, 1));
                return EventSystem.Click(go) ? "clicked " + Arg(a, 1) + "\n" : "nothing to click at " + Arg(a, 1) + "\n";
            }
            case "drag":
            {
                var src = Find(Arg(a, 1));
                var dst = Find(Arg(a, 2));
                // The delta is the difference of the two world positions with z dropped; for src
                // (10,20,0) and dst (40,5,0) it is (30,-15).
                EventSystem.Drag(src, dst, (Vector2)dst.transform.position - (Vector2)src.transform.position);
                return "dragged " + Arg(a, 1) + " to " + Arg(a, 2) + "\n";
            }
            case "swipe":
                Swipe(Num(a, 1), Num(a, 2));
                // The reply shows the parsed numbers, so "swipe 1e2 0" answers "swiped 100 0".
                return "swiped " + Num(a, 1) + " " + Num(a, 2) + "\n";
            case "pinch":
                Pinch(Num(a, 1));
                return "pinched " + Num(a, 1) + "\n";
            case "wait":
                EngineHost.Wait(Num(a, 1));
                return "waited " + Num(a, 1) + "\n";
            case "pause":
                EngineHost.SendApplicationPause(true);
                return "paused\n";
            case "resume":
                EngineHost.SendApplicationPause(false);
                return "resumed\n";
            case "load":
                global::Start.Scene(Arg(a, 1));
                return "loaded " + Arg(a, 1) + "\n";
            case "quit":
                return "";
            default:
                return "unknown command: " + cmd + " (screen [PATH], click PATH, drag PATH TARGET, swipe DX DY, pinch D, wait SECONDS, pause, resume, load SCENE, quit)\n";
        }
    }

    static string Arg(string[] a, int i)
    {
        if (i >= a.Length)
            throw new ArgumentException("missing argument " + i + " to " + a[0]);
        return a[i];
    }

    static float Num(string[] a, int i)
    {
        // Parsing is invariant, so "0.5" works under any locale and "0,5" throws FormatException.
        return float.Parse(Arg(a, i), CultureInfo.InvariantCulture);
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            EngineHost.Frame();
    }

    // Mouse button down at the screen centre, moved by (dx, dy) over some frames, released.
    static void Swipe(float dx, float dy)
    {
        var c = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        Input.mousePosition = c;
        // The button goes down one frame before the first move, so the press happens at the
        // centre.
        Input.SetMouseButton(0, true);
        EngineHost.Frame();
        for (int i = 1; i <= MoveFrames; i++)
        {
            // The pointer moves a tenth per frame and reaches exactly (dx, dy) on the last frame;
            // with dx = 100 that is 10 per frame.
            Input.mousePosition = c + new Vector2(dx, dy) * i / MoveFrames;
            EngineHost.Frame();
        }
        Input.SetMouseButton(0, false);
        EngineHost.Frame();
    }

    // Two touches either side of the screen centre moving apart by d (together) over some frames, starting far
    // enough apart that they never cross.
    static void Pinch(float d)
    {
        var c = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        // Each touch covers half of d. For d = -300, start is 250 and the last offset is 250 - 150
        // = 100, so the touches end 200 apart. For d = 100 they go from 210 to 300 apart.
        float step = d / 2 / MoveFrames, start = 100 + Mathf.Max(0, -d / 2);
        for (int i = 1; i <= MoveFrames; i++)
        {
            float off = start + step * i;
            var t0 = new Touch(c - new Vector2(off, 0), new Vector2(-step, 0));
            var t1 = new Touch(c + new Vector2(off, 0), new Vector2(step, 0));
            Input.SetTouches(t0, t1);
            EngineHost.Frame();
        }
        // Sets no touches, then runs one more frame so the end of the pinch is seen.
        Input.SetTouches();
        EngineHost.Frame();
    }

    // PATH: names joined by '/', name[i] = the i-th child of that name (0-based). The first name is a root,
    // else the first object of that name anywhere (active ones first).
    public static GameObject Find(string path)
    {
        var parts = path.Trim('/').Split('/');
        GameObject cur = null;
        for (int p = 0; p < parts.Length; p++)
        {
            string name = parts[p];
            int index = 0;
            int b = name.IndexOf('[');
            // Because b must be above 0, a name that starts with '[' is taken whole. "Item[2]"
            // gives name "Item" and index 2, and "Item[x]" throws FormatException.
            if (b > 0 && name.EndsWith("]"))
            {
                index = int.Parse(name.Substring(b + 1, name.Length - b - 2), CultureInfo.InvariantCulture);
                name = name.Substring(0, b);
            }
            var candidates = cur == null ? new List<GameObject>(EngineHost.Roots) : Children(cur);
            var next = Nth(candidates, name, index);
            // Only the first part falls back to a search of the whole tree; later parts must be
            // direct children.
            if (next == null && p == 0)
                next = Anywhere(name, index);
            if (next == null)
                throw new ArgumentException("no object '" + parts[p] + "' "
                    + (cur == null ? "at the root or anywhere" : "under " + string.Join("/", parts, 0, p)));
            cur = next;
        }
        return cur;
    }

    static List<GameObject> Children(GameObject go)
    {
        var l = new List<GameObject>();
        for (int i = 0; i < go.transform.childCount; i++)
            l.Add(go.transform.GetChild(i).gameObject);
        return l;
    }

    static GameObject Nth(List<GameObject> l, string name, int index)
    {
        foreach (var go in l)
            if (go.name == name && index-- == 0)
                return go;
        return null;
    }

    static GameObject Anywhere(string name, int index)
    {
        var found = new List<GameObject>();
        var stack = new List<GameObject>(EngineHost.Roots);
        // The list grows while it is walked, which visits roots first and then each level below.
        for (int i = 0; i < stack.Count; i++)
        {
            if (stack[i].name == name)
                found.Add(stack[i]);
            stack.AddRange(Children(stack[i]));
        }
        // Comparing y with x sorts active objects (true) ahead of inactive ones.
        found.Sort((x, y) => y.activeInHierarchy.CompareTo(x.activeInHierarchy));
        return index < found.Count ? found[index] : null;
    }

    // The active objects under path (or all roots) as an indented tree.
    public static string Screen(string path)
    {
        var sb = new StringBuilder();
        if (path == null)
        {
            var roots = new List<GameObject>(EngineHost.Roots);
            foreach (var go in roots)
                if (!go.name.StartsWith("[") && go.activeSelf)
                    Print(sb, go, NameIn(go, roots), 0);
        }
        else
        {
            var go = Find(path);
            if (!go.activeInHierarchy)
                sb.Append("(inactive) ");
            Print(sb, go, path, 0);
        }
        return sb.ToString();
    }

    static string NameIn(GameObject go, List<GameObject> siblings)
    {
        int same = 0, index = 0;
        foreach (var s in siblings)
        {
            if (s == go)
                index = same;
            if (s.name == go.name)
                same++;
        }
        // The index counts only siblings that share the name, and inactive ones too. Three "Item"
        // siblings print as Item[0], Item[1] and Item[2], the syntax Find reads.
        return same > 1 ? go.name + "[" + index + "]" : go.name;
    }

    static void Print(StringBuilder sb, GameObject go, string name, int depth)
    {
        // The top object is printed even when inactive. Below it, an inactive object hides its
        // whole subtree.
        if (!go.activeSelf && depth > 0)
            return;
        sb.Append(' ', depth * 2).Append(name);
        foreach (var c in go.GetComponents<Component>())
            Describe(sb, c);
        sb.Append('\n');
        var children = Children(go);
        foreach (var ch in children)
            Print(sb, ch, NameIn(ch, children), depth + 1);
    }

    static void Describe(StringBuilder sb, Component c)
    {
        var beh = c as Behaviour;
        if (beh != null && !beh.enabled)
            return;
        var text = c as Text;
        if (text != null && !string.IsNullOrEmpty(text.text))
            sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        var img = c as Image;
        if (img != null && img.sprite != null)
            sb.Append(" sprite=").Append(img.sprite.name);
        var raw = c as RawImage;
        if (raw != null && raw.texture != null)
            sb.Append(" texture=").Append(raw.texture.name).Append(raw.texture.name == "" ? "" : " ").Append(raw.texture.width).Append('x').Append(raw.texture.height);
        var sel = c as Selectable;
        // Every Selectable, not only buttons, prints as [button].
        if (sel != null)
            sb.Append(sel.interactable ? " [button]" : " [button off]");
        var bar = c as Scrollbar;
        if (bar != null)
            sb.Append(" value=").Append(bar.value.ToString("0.##", CultureInfo.InvariantCulture));
        var g = c as Graphic;
        if (g != null && g.color.a < 1f)
            sb.Append(" alpha=").Append(g.color.a.ToString("0.##", CultureInfo.InvariantCulture));
        // A plain image or text is one quad (4 vertices, 2 triangles); other meshes are shown.
        if (g != null && !(g.meshVertexCount == 4 && g.meshTriangleCount == 2) && g.meshVertexCount + g.meshTriangleCount > 0)
            sb.Append(" mesh=").Append(g.meshVertexCount).Append('v').Append(g.meshTriangleCount).Append('t');
    }
}
