// The start's player input (host side, not part of the game): typed lines become clicks, dropdown choices,
// taps, drags, keys and GPS fixes; `look` lists what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DeadMosquito.AndroidGoodies;

public static class PlayerInput
{
    public const string Usage = "usage: click NAME | choose N | tap X Y | drag NAME X Y | key K | gps LON LAT | gps on | gps off | look | quit";

    // Input still in progress (taps and drags take frames); later lines wait behind it.
    static readonly Queue<IEnumerator> pending = new Queue<IEnumerator>();

    public static void Reset()
    {
        pending.Clear();
    }

    // Returns false for an unknown line. Single-frame commands run at once unless input is pending.
    public static bool Execute(string line)
    {
        string[] w = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0, y = 0;
        double lon = 0, lat = 0;
        IEnumerator step = null;
        bool now = true;
        if (w.Length == 2 && w[0] == "click")
        {
            step = Once(() => Click(w[1]));
        }
        else if (w.Length == 2 && w[0] == "choose" && int.TryParse(w[1], out int n))
        {
            step = Once(() => Choose(n));
        }
        else if (w.Length == 3 && w[0] == "tap" && Num(w[1], out x) && Num(w[2], out y))
        {
            step = Tap(new Vector3(x, y, 0));
            now = false;
        }
        else if (w.Length == 4 && w[0] == "drag" && Num(w[2], out x) && Num(w[3], out y))
        {
            step = Drag(w[1], new Vector3(x, y, 0));
            now = false;
        }
        else if (w.Length == 2 && w[0] == "key" && Enum.TryParse(w[1], true, out KeyCode key) && Enum.IsDefined(key))
        {
            step = Once(() => Input.SetKeyDown(key));
        }
        else if (w.Length == 2 && w[0] == "gps" && (w[1] == "on" || w[1] == "off"))
        {
            step = Once(() => AGGPS.SetGPSEnabled(w[1] == "on"));
        }
        else if (w.Length == 3 && w[0] == "gps" && double.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon)
            && double.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out lat))
        {
            step = Once(() => AGGPS.SetLocation(lon, lat));
        }
        else if (w.Length == 1 && w[0] == "look")
        {
            step = Once(() => Look().ForEach(Console.WriteLine));
        }
        else if (w.Length == 1 && w[0] == "quit")
        {
            step = Once(Application.Quit);
        }
        if (step == null)
        {
            return false;
        }
        if (now && pending.Count == 0)
        {
            step.MoveNext();
        }
        else
        {
            pending.Enqueue(step);
        }
        return true;
    }

    // Called by Game.Run before each frame: pending input goes on until one of it waits for the next frame.
    public static void Advance()
    {
        while (pending.Count > 0)
        {
            if (Safe(() => pending.Peek().MoveNext()))
            {
                return;
            }
            pending.Dequeue();
        }
    }

    // One line per active object that shows a text or is a button: its name, [button] and its text
    // (a button's label is the Text on it or on a direct child); the options menu with its value and entries.
    public static List<string> Look()
    {
        var names = new List<string>();
        var texts = new List<string>();
        var index = new Dictionary<GameObject, int>();
        if (SceneBuilder.root == null)
        {
            return names;
        }
        foreach (var c in SceneBuilder.root.GetComponentsInChildren<MonoBehaviour>())
        {
            var go = c.gameObject;
            var parent = go.transform.parent;
            if (c is Button b)
            {
                index[go] = names.Count;
                names.Add(go.name + (b.interactable ? " [button]" : " [button, not interactable]"));
                texts.Add(null);
            }
            else if (c is Dropdown d)
            {
                index[go] = names.Count;
                names.Add(go.name + " [dropdown, " + d.value + "]");
                texts.Add(string.Join(" | ", d.options.ConvertAll(o => o.text)));
            }
            else if (c is Text t)
            {
                var owner = go.GetComponent<Button>() == null && parent != null && parent.GetComponent<Button>() != null ? parent.gameObject : go;
                if (!index.TryGetValue(owner, out int i))
                {
                    i = index[owner] = names.Count;
                    names.Add(go.name);
                    texts.Add(null);
                }
                texts[i] = texts[i] == null ? t.text : texts[i] + " | " + t.text;
            }
        }
        for (int i = 0; i < names.Count; i++)
        {
            names[i] += texts[i] == null ? "" : ": " + texts[i].Replace("\n", "\\n");
        }
        return names;
    }

    static IEnumerator Once(Action action)
    {
        Safe(() => { action(); return false; });
        yield break;
    }

    static bool Num(string s, out float f)
    {
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
    }

    // Runs game code called by the host; an exception is logged as the engine would, and ends only that call.
    static bool Safe(Func<bool> call)
    {
        try
        {
            return call();
        }
        catch (Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message);
            return false;
        }
    }

    static void Click(string name)
    {
        foreach (var b in SceneBuilder.root.GetComponentsInChildren<Button>())
        {
            if ((b.gameObject.name == name || b.gameObject.name == name + "(Clone)") && b.interactable)
            {
                b.onClick.Invoke();
                return;
            }
        }
        Console.WriteLine("no active interactable button named " + name);
    }

    static void Choose(int n)
    {
        var dropdowns = SceneBuilder.root.GetComponentsInChildren<Dropdown>();
        if (dropdowns.Length == 0)
        {
            Console.WriteLine("no active dropdown");
            return;
        }
        dropdowns[0].value = n;
    }

    static GameObject Find(string name)
    {
        foreach (var t in SceneBuilder.root.GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    // Pressed for one frame, released in the next; the release is the finger tap on the map when its
    // leanTap object is active (the LeanFingerTap's part: MarkerGraphicRaycast.MoveMarkerToTap).
    static IEnumerator Tap(Vector3 p)
    {
        Input.SetMousePosition(p);
        Input.SetMouseButton(0, true);
        yield return null;
        foreach (var map in SceneBuilder.root.GetComponentsInChildren<Map>())
        {
            if (map.leanTap != null && map.leanTap.activeInHierarchy)
            {
                map.GetComponent<MarkerGraphicRaycast>().MoveMarkerToTap();
            }
        }
        Input.SetMouseButton(0, false);
    }

    // Pointer down on the object, the pointer moves to the target over 10 frames with the button held and
    // stays there until the object has followed it (at most 300 frames), then pointer up.
    static IEnumerator Drag(string name, Vector3 target)
    {
        var go = Find(name);
        if (go == null)
        {
            Console.WriteLine("no active object named " + name);
            yield break;
        }
        var start = go.transform.position;
        Input.SetMousePosition(start);
        Input.SetMouseButton(0, true);
        foreach (var h in go.GetComponents<IPointerDownHandler>())
        {
            Safe(() => { h.OnPointerDown(new PointerEventData(EventSystem.current) { position = start }); return false; });
        }
        for (int i = 1; i <= 10; i++)
        {
            yield return null;
            Input.SetMousePosition(Vector3.Lerp(start, target, i / 10f));
        }
        for (int i = 0; i < 300 && Vector3.Distance(go.transform.position, target) > 0.5f; i++)
        {
            yield return null;
        }
        yield return null;
        foreach (var h in go.GetComponents<IPointerUpHandler>())
        {
            Safe(() => { h.OnPointerUp(new PointerEventData(EventSystem.current) { position = target }); return false; });
        }
        Input.SetMouseButton(0, false);
    }
}
