// The example host's part of the engine: the screen in text, and clicks and typing delivered to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Holds the buttons and input fields in the order the last Show printed them. Click and Type
    /// take a 1-based number into this list, so a number only stays valid until the next Show
    /// clears and refills it.
    /// </summary>
    private static readonly List<Component> numbered = new List<Component>();

    /// <summary>The active objects as a tree; buttons and input fields are numbered for Click and Type.</summary>
    public static string Show()
    {
        numbered.Clear();
        var mask = Camera.main.cullingMask;
        // A layer is listed when its bit is set in the camera's cullingMask. With a mask of -1
        // every bit is set, so all three names appear.
        var layers = new[] { "Default", "StarsLayer", "UIStarsLayer" }.Where(l => (mask & 1 << LayerMask.NameToLayer(l)) != 0);
        var screen = new StringBuilder("camera shows: " + string.Join(", ", layers) + "\n");
        foreach (var root in Engine.Roots)
            Show(root, 0, screen);
        return screen.ToString();
    }

    private static void Show(GameObject gameObject, int depth, StringBuilder screen)
    {
        // An inactive object is skipped together with its whole subtree, so a button under it gets
        // no number and cannot be clicked by number.
        if (!gameObject.activeSelf)
            return;
        screen.Append(' ', 2 * depth);
        // A Button wins over an input field on the same object. The cast to Component lets ??
        // choose between the two types.
        var control = (Component)gameObject.GetComponent<Button>() ?? gameObject.GetComponent<TMP_InputField>();
        if (control != null)
        {
            numbered.Add(control);
            // The first control prints as [1] but sits at index 0, which is why Click and Type
            // subtract one.
            screen.Append($"[{numbered.Count}] ");
        }
        screen.Append(gameObject.name);
        if (gameObject.GetComponent<Rigidbody>() != null)
            screen.Append(" " + gameObject.transform.position);
        var line = gameObject.GetComponent<LineRenderer>();
        if (line != null)
            screen.Append(line.enabled && line.positionCount == 2 ? $" {line.GetPosition(0)} - {line.GetPosition(1)}" : " (hidden)");
        var text = gameObject.GetComponent<TextMeshProUGUI>()?.text ?? gameObject.GetComponent<TMP_InputField>()?.text;
        if (text != null)
            screen.Append($" \"{text}\"");
        screen.Append('\n');
        foreach (Transform child in gameObject.transform)
            Show(child.gameObject, depth + 1, screen);
    }

    /// <summary>
    /// A number past the list's end throws. A number that names an input field fails the cast to
    /// Button.
    /// </summary>
    public static void Click(int number) => Click((Button)numbered[number - 1]);

    /// <summary>A click reaches an active button during a frame, as from Unity's event system.</summary>
    public static void Click(Button button)
    {
        if (button.gameObject.activeInHierarchy)
        {
            try
            {
                // An exception from a listener is logged instead of ending the command loop, and
                // the frame below still runs.
                button.onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        // The frame runs even for an inactive button, so the Update and coroutine work that a
        // click starts has run by the next show.
        Engine.Frame();
    }

    /// <summary>
    /// Sets the text with no frame run, unlike Click.
    /// </summary>
    public static void Type(int number, string text) => ((TMP_InputField)numbered[number - 1]).text = text;
}
