// Part of the player stand-in: the typed commands (see Program.cs), also called by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Runs one command line and returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "click":
                    return Pointer(words[1], typeof(IPointerClickHandler), h => ((IPointerClickHandler)h).OnPointerClick(Event(h)));
                case "press":
                    string down = Pointer(words[1], typeof(IPointerDownHandler), h => ((IPointerDownHandler)h).OnPointerDown(Event(h)));
                    if (words.Length > 2) Engine.Run(Number(words[2]));
                    string up = Pointer(words[1], typeof(IPointerUpHandler), h => ((IPointerUpHandler)h).OnPointerUp(Event(h)));
                    // As Unity's input module, a release over the pressed object is also its click.
                    GameObject pressed = Resolve(words[1]);
                    if (pressed == null || Handler(pressed, typeof(IPointerClickHandler)) == null) return down + up;
                    return down + up + Pointer(words[1], typeof(IPointerClickHandler), h => ((IPointerClickHandler)h).OnPointerClick(Event(h)));
                case "drag":
                    return Drag(words[1], Number(words[2]), Number(words[3]));
                case "wait":
                    Engine.Run(Number(words[1]));
                    return "";
                case "screen":
                    return Screen();
                case "focus":
                    Engine.Broadcast("OnApplicationFocus", words[1] == "on");
                    Engine.Frame();
                    return "";
                default:
                    return "unknown command: " + line + "\n";
            }
        }
        catch (IndexOutOfRangeException)
        {
            return "missing argument: " + line + "\n";
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static PointerEventData Event(object handler)
    {
        return new PointerEventData { position = ((Component)handler).transform.position };
    }

    /// <summary>Sends a pointer event to the handler on the object or its nearest ancestor, then runs a frame.</summary>
    static string Pointer(string path, Type handlerType, Action<object> send)
    {
        GameObject target = Resolve(path);
        if (target == null) return "no active object " + path + "\n";
        Component handler = Handler(target, handlerType);
        if (handler == null) return "nothing to " + handlerType.Name.Substring(1).Replace("Handler", "") + " at " + path + "\n";
        try
        {
            send(handler);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        Engine.Frame();
        return "";
    }

    static string Drag(string path, float dx, float dy)
    {
        GameObject target = Resolve(path);
        if (target == null) return "no active object " + path + "\n";
        Vector2 start = target.transform.position;
        PointerEventData data = new PointerEventData { position = start, pressPosition = start };
        Component begin = Handler(target, typeof(IBeginDragHandler));
        Component drag = Handler(target, typeof(IDragHandler));
        Component end = Handler(target, typeof(IEndDragHandler));
        if (begin == null && drag == null && end == null) return "nothing to drag at " + path + "\n";
        // Begin, one drag and end are sent in a single call, with no drag threshold. Unity's input
        // module sends begin-drag only after the pointer moves past the event system's drag
        // threshold, and then sends one drag for each frame the pointer moves.
        try
        {
            if (begin != null) ((IBeginDragHandler)begin).OnBeginDrag(data);
            data.position = start + new Vector2(dx, dy);
            data.delta = new Vector2(dx, dy);
            if (drag != null) ((IDragHandler)drag).OnDrag(data);
            if (end != null) ((IEndDragHandler)end).OnEndDrag(data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        Engine.Frame();
        return "";
    }

    static Component Handler(GameObject target, Type handlerType)
    {
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            foreach (Component c in t.gameObject.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (handlerType.IsInstanceOfType(c) && (b == null || b.enabled)) return c;
            }
        }
        return null;
    }

    /// <summary>
    /// The active object at a '/' path of names, or the active object of that name; the topmost
    /// (drawn last) when several match.
    /// </summary>
    public static GameObject Resolve(string path)
    {
        string[] parts = path.Split('/');
        List<Transform> roots = new List<Transform>(Engine.Roots);
        roots.Reverse();
        foreach (Transform root in roots)
        {
            Transform first = Named(root, parts[0]);
            if (first == null) continue;
            Transform t = first;
            for (int i = 1; i < parts.Length && t != null; i++) t = Child(t, parts[i]);
            if (t != null) return t.gameObject;
        }
        return null;
    }

    static Transform Child(Transform t, string name)
    {
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            Transform c = t.GetChild(i);
            if (c.name == name && c.gameObject.activeSelf) return c;
        }
        return null;
    }

    static Transform Named(Transform t, string name)
    {
        if (!t.gameObject.activeSelf) return null;
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            Transform found = Named(t.GetChild(i), name);
            if (found != null) return found;
        }
        return t.name == name ? t : null;
    }

    /// <summary>The stand-in's screen: the active objects under UICanvas that show something.</summary>
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        GameObject canvas = GameObject.Find("UICanvas");
        if (canvas != null) Print(canvas.transform, 0, sb);
        return sb.ToString();
    }

    static bool Print(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf) return false;
        StringBuilder line = new StringBuilder();
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            Behaviour b = c as Behaviour;
            if (b != null && !b.enabled) continue;
            if (c is Text) line.Append(" \"").Append(((Text)c).text.Replace("\n", "\\n")).Append('"');
            else if (c is Button) line.Append(((Button)c).interactable ? " [button]" : " [button off]");
            else if (c is Toggle) line.Append(((Toggle)c).isOn ? " [toggle on]" : " [toggle off]").Append(((Toggle)c).interactable ? "" : " (locked)");
            else if (c is Image && ((Image)c).sprite != null) line.Append(" <").Append(((Image)c).sprite.name).Append('>');
            else if (c is Slider) line.Append(" [slider ").Append(((Slider)c).value.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
        }
        StringBuilder below = new StringBuilder();
        bool shown = false;
        for (int i = 0; i < t.childCount; i++) shown |= Print(t.GetChild(i), depth + 1, below);
        if (line.Length == 0 && !shown && depth > 0) return false;
        sb.Append(' ', depth * 2).Append(t.name).Append(line).Append('\n').Append(below);
        return true;
    }
}
