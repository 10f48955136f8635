// The start: does the engine's part (boot view, frames, input) and reads the README's commands from
// standard input; `show` prints the active objects under the canvas.
using System;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

Object.Instantiate(Resources.Load<GameObject>("Prefabs/Boot"));
// Steps single frames until the boot view has shown a scene, then runs one more second before any
// command is read.
while (MyUGUIManager.Instance.CurrentScene == null)
{
    Engine.Frame();
}
Engine.Run(1f);

string line;
while ((line = Console.ReadLine()) != null)
{
    // Runs of spaces count as one, so a blank line gives no words and is skipped below.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    // show, wait, unknown words and missing objects continue straight to the next line; every
    // other command breaks out and gets the one-second settle below.
    switch (words[0])
    {
        case "show":
            Show(MyUGUIManager.Instance.Canvas.transform, 0);
            continue;
        case "tap":
        case "drag":
            // The number is the instance ID that show prints.
            GameObject target = Find(MyUGUIManager.Instance.Canvas.transform, int.Parse(words[1]));
            if (target == null)
            {
                Console.WriteLine("no object " + words[1]);
                continue;
            }
            if (words[0] == "tap") Engine.Tap(target);
            else Engine.Drag(target, new Vector2(float.Parse(words[2]), float.Parse(words[3])));
            break;
        case "key":
            Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
            break;
        case "wait":
            Engine.Run(float.Parse(words[1]));
            continue;
        case "orientation":
            Input.deviceOrientation = Enum.Parse<DeviceOrientation>(words[1]);
            // LandscapeLeft or LandscapeRight gives 1920 by 1080; every other orientation gives
            // 1080 by 1920.
            bool landscape = words[1].StartsWith("Landscape");
            Screen.width = landscape ? 1920 : 1080;
            Screen.height = landscape ? 1080 : 1920;
            break;
        case "focus":
            // Only the exact word on sends true; a bare focus or any other word sends false.
            Engine.SendFocus(words.Length > 1 && words[1] == "on");
            break;
        case "quit":
            Engine.Quit();
            return;
        default:
            Console.WriteLine("unknown command: " + words[0]);
            continue;
    }
    // Let animations settle.
    Engine.Run(1f);
}
// Reached when standard input ends without a quit command.
Engine.Quit();

// Depth-first, two spaces of indent per level; an object with activeSelf false is left out
// together with all its children. Each line is the ID and name, then the "text", [sprite] and
// (disabled) parts where they apply.
static void Show(Transform parent, int depth)
{
    for (int i = 0; i < parent.childCount; i++)
    {
        GameObject go = parent.GetChild(i).gameObject;
        if (!go.activeSelf) continue;
        Text text = go.GetComponent<Text>();
        Image image = go.GetComponent<Image>();
        Button button = go.GetComponent<Button>();
        Console.WriteLine(new string(' ', depth * 2) + go.GetInstanceID() + " " + go.name
            + (text != null ? " \"" + text.text + "\"" : "")
            + (image != null && image.sprite != null ? " [" + image.sprite.name + "]" : "")
            + (button != null && !button.interactable ? " (disabled)" : ""));
        Show(go.transform, depth + 1);
    }
}

// Depth-first in child order with inactive objects included, so it can reach objects show leaves
// out; the parent itself is never compared, and null means no match.
static GameObject Find(Transform parent, int id)
{
    for (int i = 0; i < parent.childCount; i++)
    {
        GameObject go = parent.GetChild(i).gameObject;
        GameObject found = go.GetInstanceID() == id ? go : Find(go.transform, id);
        if (found != null) return found;
    }
    return null;
}
