// The host's verbs: what a player types, turned into engine input and frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using AM.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>Plays the part of the EventSystem's input module: a click reaches its target during the frame's Update, as in Unity.</summary>
    public class PointerInput : MonoBehaviour
    {
        /// <summary>
        /// Clicks queued by Session.Click wait here until this component's next Update; each entry
        /// pairs the target object with the mouse button to report.
        /// </summary>
        public readonly Queue<(GameObject, PointerEventData.InputButton)> clicks = new Queue<(GameObject, PointerEventData.InputButton)>();

        void Update()
        {
            // The whole queue is drained in one Update, so clicks queued before a frame all land
            // in that frame, in the order they were queued.
            while (clicks.Count > 0)
            {
                (GameObject target, PointerEventData.InputButton button) = clicks.Dequeue();
                // A fresh event per click carries only the button; its position and other fields
                // keep their defaults.
                PointerEventData data = new PointerEventData(EventSystem.current) { button = button };
                // Pointer enter is sent before the click, so hover handlers on the target run
                // before its click handler.
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerEnterHandler);
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
            }
        }
    }

    public static class Session
    {
        /// <summary>
        /// One engine step is a fixed sixtieth of a second, and Wait turns seconds into a count of
        /// these steps.
        /// </summary>
        public const float Frame = 1f / 60f;

        /// <summary>Starts the engine and builds the boot scene, as Unity does when the game starts.</summary>
        public static void Start()
        {
            Scenes.Boot();
            // One frame after building the scene lets its new objects run their first update
            // before any typed line is handled.
            Step(1);
        }

        public static void Step(int frames)
        {
            // Stepping stops early once the engine asks to quit, so a long wait after a quit
            // returns without running the remaining frames.
            for (int i = 0; i < frames && !Engine.quitRequested; i++)
                Engine.Step(Frame);
        }

        public static void Wait(float seconds)
        {
            // Rounds to the nearest whole frame and runs at least one: 0.5 s gives 30 frames, and
            // 0.001 s rounds to 0 and becomes 1.
            Step(Mathf.Max(1, Mathf.RoundToInt(seconds / Frame)));
        }

        /// <summary>Runs one typed line and returns what it prints; every line advances a frame.</summary>
        public static string Run(string line)
        {
            // Dropping empty entries means repeated spaces make no empty words; the first word
            // picks the verb and the rest are its arguments.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                // A blank line still advances one frame, which keeps the rule that every line
                // moves time forward.
                Step(1);
                return string.Empty;
            }
            // The remaining words are joined with single spaces, so "click  Start   Game" looks
            // for the label "Start Game".
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "click":
                    // "click right <button>" sends the right mouse button.
                    if (words.Length > 2 && words[1].Equals("right", StringComparison.OrdinalIgnoreCase))
                        return Click(string.Join(" ", words.Skip(2)), PointerEventData.InputButton.Right);
                    // "click right" on its own has only two words, so it becomes a left click on a
                    // button called "right".
                    return Click(rest, PointerEventData.InputButton.Left);
                case "key":
                    // The key name is parsed as a KeyCode ignoring case, so "space" and "Space"
                    // both work; the frame that follows lets the game read the press.
                    Input.PressKey(Key(words[1]));
                    Step(1);
                    return string.Empty;
                case "hold":
                    // Keys are joined by '+': "hold leftshift+w 2" holds both keys for 120 frames,
                    // releases them, then steps once more so the game sees the release.
                    KeyCode[] held = words[1].Split('+').Select(Key).ToArray();
                    foreach (KeyCode k in held)
                        Input.SetKey(k, true);
                    Wait(Number(words[2]));
                    foreach (KeyCode k in held)
                        Input.SetKey(k, false);
                    Step(1);
                    return string.Empty;
                case "mouse":
                    // The number is an offset from Mouse0, so "mouse 1" presses Mouse1.
                    Input.PressKey(KeyCode.Mouse0 + int.Parse(words[1], CultureInfo.InvariantCulture));
                    Step(1);
                    return string.Empty;
                case "look":
                    // The project's input settings give the mouse's movement to the axes the game reads too.
                    foreach (string axis in new[] { "Mouse X", "LookHorizontal" })
                        Input.SetAxis(axis, Number(words[1]));
                    foreach (string axis in new[] { "Mouse Y", "LookVertical" })
                        Input.SetAxis(axis, Number(words[2]));
                    // The axes hold their values for exactly one frame and are then zeroed, so a
                    // look line turns the view once instead of on every later frame.
                    Step(1);
                    foreach (string axis in new[] { "Mouse X", "LookHorizontal", "Mouse Y", "LookVertical" })
                        Input.SetAxis(axis, 0);
                    return string.Empty;
                case "wait":
                    // The argument is in seconds and goes through Wait's rounding to whole frames.
                    Wait(Number(words[1]));
                    return string.Empty;
                case "screen":
                    // A frame runs before the report, so it reflects the state after the previous
                    // line's input has been handled.
                    Step(1);
                    return Screen();
                default:
                    // The console runs a command inside the frame, so an exception in it is logged as Unity logs one.
                    string answer = string.Empty;
                    try
                    {
                        // The whole trimmed line, verb included, goes to the console, and its
                        // result string is what Run returns.
                        answer = ConsoleCommandsRepository.Instance.ExecuteCommand(line.Trim());
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    // The frame still advances when the command threw; the answer is then empty
                    // and the exception only appears in the log.
                    Step(1);
                    return answer;
            }
        }

        static float Number(string word)
        {
            // Invariant culture makes "0.5" parse the same way whatever the machine's locale is.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        static KeyCode Key(string word)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), word, true);
        }

        /// <summary>The pointer moves onto the button with that object name, or else that label, and clicks it.</summary>
        static string Click(string label, PointerEventData.InputButton button)
        {
            // Candidates are objects with an EventTrigger or a UI Selectable that are active in
            // the hierarchy; an object with both appears twice, which does not change which one
            // matches first.
            List<GameObject> shown = Object.FindObjectsOfType<EventTrigger>().Select(t => t.gameObject)
                .Concat(Object.FindObjectsOfType<UnityEngine.UI.Selectable>().Select(s => s.gameObject))
                .Where(g => g.activeInHierarchy).ToList();
            // Object names are tried first across all candidates; only when none matches is a
            // candidate chosen by a TextMeshPro text under it whose trimmed text equals the label,
            // ignoring case.
            GameObject target = shown.FirstOrDefault(g => string.Equals(g.name, label, StringComparison.OrdinalIgnoreCase))
                ?? shown.FirstOrDefault(g => g.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Any(t => string.Equals(t.text?.Trim(), label, StringComparison.OrdinalIgnoreCase)));
            if (target == null)
            {
                // A miss still advances a frame and returns a message rather than throwing.
                Step(1);
                return "No button \"" + label + "\" on screen.";
            }
            // The click is only queued on the current EventSystem's PointerInput, which must be on
            // that object; the Step below delivers it during that frame's Update.
            EventSystem.current.GetComponent<PointerInput>().clicks.Enqueue((target, button));
            Step(1);
            return string.Empty;
        }

        /// <summary>What a player would see: visible texts and panels, dials, crosshair, the view.</summary>
        public static string Screen()
        {
            StringBuilder s = new StringBuilder();
            foreach (TMPro.TextMeshProUGUI t in Object.FindObjectsOfType<TMPro.TextMeshProUGUI>())
                if (!string.IsNullOrEmpty(t.text) && t.enabled)
                    s.AppendLine("text  " + t.name + ": " + t.text);
            foreach (UnityEngine.UI.Text t in Object.FindObjectsOfType<UnityEngine.UI.Text>())
                if (!string.IsNullOrEmpty(t.text) && t.enabled)
                    s.AppendLine("text  " + t.name + ": " + t.text);
            // An image counts as a dial only when its fill amount is below 1, so images at the
            // default fill of 1 are left out; a fill of 0.375 prints as "0.38".
            foreach (UnityEngine.UI.Image i in Object.FindObjectsOfType<UnityEngine.UI.Image>())
                if (i.enabled && i.fillAmount < 1)
                    s.AppendLine("dial  " + i.name + ": " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            // Every CanvasGroup is listed whatever its alpha, so a faded-out panel shows as alpha
            // 0.00 rather than disappearing from the report.
            foreach (CanvasGroup g in Object.FindObjectsOfType<CanvasGroup>())
                s.AppendLine("panel " + g.name + " alpha " + g.alpha.ToString("0.00", CultureInfo.InvariantCulture));
            EVVENEX.InteractiveBase selection = PlayerProxy.motor != null ? PlayerProxy.motor.properties.interaction.currentSelection : null;
            // The selection's title is added only when the crosshair's selected marker is active
            // and the motor has a current selection.
            foreach (Crosshair c in Object.FindObjectsOfType<Crosshair>())
                s.AppendLine("crosshair " + (c._crosshair.activeInHierarchy ? "shown" : "hidden") + (c._selected.activeInHierarchy ? ", selected" : "")
                    + (c._selected.activeInHierarchy && selection != null ? ": " + Title(selection) : ""));
            if (PlayerProxy.motor != null)
            {
                Transform p = PlayerProxy.motor.transform;
                s.AppendLine("player at " + p.position + " facing " + p.eulerAngles.y.ToString("0", CultureInfo.InvariantCulture)
                    + (PlayerProxy.camera != null ? " pitch " + PlayerProxy.camera.transform.localEulerAngles.x.ToString("0", CultureInfo.InvariantCulture) : ""));
                // The guests in view, each with its direction from the player's facing and its distance, so a player finds whom to talk to.
                foreach (AM.DaySystem.DayItemNPC guest in Object.FindObjectsOfType<AM.DaySystem.DayItemNPC>())
                {
                    // With no camera the view point stays at zero, its z is not above 0, and no
                    // guest is listed.
                    Vector3 view = PlayerProxy.camera != null ? PlayerProxy.camera.WorldToViewportPoint(guest.transform.position) : Vector3.zero;
                    // Rotating the offset by the inverse of the player's rotation puts it in the
                    // player's own frame, with x to the right and z ahead.
                    Vector3 local = Quaternion.Inverse(p.rotation) * (guest.transform.position - p.position);
                    // Atan2(x, z) is the bearing from straight ahead: a guest 1 m right and 1 m
                    // ahead gives 45, printed "45 right", and negative bearings print as left.
                    int angle = Mathf.RoundToInt(Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg);
                    // Viewport z above 0 means in front of the camera and x from 0 to 1 means
                    // inside the view's width; height is not checked, and the distance uses only x
                    // and z, so an offset of (3, 5, 4) prints 5.0 m.
                    if (view.z > 0 && view.x >= 0 && view.x <= 1)
                        s.AppendLine("guest " + guest.name + " " + (angle == 0 ? "ahead" : Mathf.Abs(angle) + (angle < 0 ? " left" : " right"))
                            + ", " + new Vector2(local.x, local.z).magnitude.ToString("0.0", CultureInfo.InvariantCulture) + " m");
                }
            }
            s.AppendLine("time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
            s.AppendLine("fog " + RenderSettings.fogColor + ", ambient " + RenderSettings.ambientLight);
            // What a player would hear: the events playing and the banks loaded.
            foreach (FMOD.Studio.EventInstance e in FMODUnity.RuntimeManager.instances)
            {
                // Each instance reports its playback state and pause flag; only playing instances
                // are listed, and a paused one among them is marked.
                e.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
                e.getPaused(out bool paused);
                if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
                    s.AppendLine("sound " + e.path + (paused ? " (paused)" : ""));
            }
            foreach (string bank in FMODUnity.RuntimeManager.loadedBanks.Keys)
                s.AppendLine("bank  " + bank);
            // Trimming drops the final line break so the report ends on its last entry.
            return s.ToString().TrimEnd();
        }

        /// <summary>The selected interactive's name, as the panel's title gives it.</summary>
        static string Title(EVVENEX.InteractiveBase selection)
        {
            AM.Interactives.iInteractive item = selection.gameObject.GetComponent<AM.Interactives.iInteractive>();
            // An interactive component supplies the title through its item's description; an
            // object without one falls back to its own name.
            return item != null ? AM.Interactives.InteractiveDescriptions.GetName(item.interactiveItem) : selection.gameObject.name;
        }
    }
}
