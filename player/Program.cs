/*
 * Drives the game headless: it reads the data folder and player from the arguments, builds the
 * first scene through Scenes.start, then reads one command per line from standard input and echoes
 * it with its result. Each command either advances Engine frames in fixed 1/60 s steps or acts on
 * the scene as a player would, through EventSystem or Engine. Tap, hold, type and show find
 * objects through find by slash paths, and show prints paths in the same "name[i]" form that find
 * accepts, so its output can be pasted back into commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The start: does the Unity player's part. Builds the first scene, runs frames and takes one command a line on
    /// standard input: wait S, tap PATH, hold PATH S, type PATH TEXT, back, background, foreground, show [PATH], quit.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The fixed step for each frame; wait turns seconds into frames with it, so 0.5 s becomes
        /// RoundToInt(0.5 * 60) = 30 frames, and anything shorter than half a frame still runs one.
        /// </summary>
        public const float FRAME = 1f / 60f;

        public static int Main(string[] pArgs)
        {
            string dataPath = Path.GetFullPath("playerdata");
            // The loop stops one short of the end so that pArgs[i + 1] always exists; a flag given
            // as the last argument is ignored, and a repeated flag keeps its last value.
            for (int i = 0; i < pArgs.Length - 1; i++)
            {
                if (pArgs[i] == "--data") dataPath = Path.GetFullPath(pArgs[i + 1]);
                if (pArgs[i] == "--player") IdleDefense.GPlayManager.localPlayer = pArgs[i + 1];
            }
            Engine.LogStackTraces = pArgs.Contains("--trace");
            // The folder is created before Scenes.start resets the engine on it.
            Directory.CreateDirectory(dataPath);
            Console.WriteLine("player: data folder " + dataPath);
            Scenes.start(dataPath);

            string line;
            // Ends on a quit command or at end of input, whichever comes first.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with "#" are skipped without an echo.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                Console.WriteLine(run(line));
            }
            // When input runs out without a quit command, the engine is still told to quit.
            if (!Engine.QuitRequested) Engine.Quit();
            Console.WriteLine("player: quit");
            return 0;
        }

        /// <summary>Runs one command and returns what it prints.</summary>
        public static string run(string pLine)
        {
            // Splits at the first space only: the verb, which is case-sensitive, and the rest of
            // the line as a trimmed argument, which may hold more spaces.
            string[] parts = pLine.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait":
                    float seconds;
                    // The invariant culture makes "0.5" parse the same under any system locale.
                    if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                        return "wait: needs seconds";
                    wait(seconds);
                    return "waited " + seconds + " s (frame " + Time.frameCount + ")";
                case "tap":
                    return tap(arg);
                case "hold":
                    // The seconds follow the last space, so a path may itself hold spaces: "hold
                    // A/B C 2" holds "A/B C" for 2 s.
                    int space = arg.LastIndexOf(' ');
                    float held;
                    if (space < 0 || !float.TryParse(arg.Substring(space + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out held))
                        return "hold: needs a path and seconds";
                    return hold(arg.Substring(0, space).Trim(), held);
                case "back":
                    Engine.PressKey(KeyCode.Escape);
                    // One frame lets the scene see the key press before the command returns.
                    frames(1);
                    return "pressed back";
                case "background":
                    Engine.Pause(true);
                    return "the app is in the background";
                case "foreground":
                    Engine.Pause(false);
                    return "the app is in front";
                case "type":
                    // Here the path ends at the first space, so it cannot hold one; everything
                    // after it, including further spaces, is the text, and a missing text types
                    // "".
                    string[] typeArgs = arg.Split(new[] { ' ' }, 2);
                    return type(typeArgs[0], typeArgs.Length > 1 ? typeArgs[1] : "");
                case "show":
                    return show(arg);
                case "quit":
                    Engine.Quit();
                    return "quitting";
                default:
                    return "unknown command: " + parts[0] + " (wait S | tap PATH | hold PATH S | type PATH TEXT | back | background | foreground | show [PATH] | quit)";
            }
        }

        /// <summary>Runs S seconds of game time in frames of 1/60 s, giving outside replies a moment each frame.</summary>
        public static void wait(float pSeconds) { frames(Mathf.Max(1, Mathf.RoundToInt(pSeconds / FRAME))); }

        /// <summary>Runs frames as fast as they go, but while a web request or a service's task is out no faster than real time,
        /// as its reply comes in real time.</summary>
        public static void frames(int pCount)
        {
            // Stops early if a frame asked the engine to quit.
            for (int i = 0; i < pCount && !Engine.QuitRequested; i++)
            {
                long start = Stopwatch.GetTimestamp();
                Engine.Step(FRAME);
                // Time left in this frame after the step, e.g. a 4 ms step leaves about 12.7 ms to
                // sleep while outside work is pending; otherwise the thread only yields.
                TimeSpan left = TimeSpan.FromSeconds(FRAME) - Stopwatch.GetElapsedTime(start);
                if (Engine.OutsideWorkPending && left > TimeSpan.Zero) Thread.Sleep(left);
                else Thread.Yield();
            }
        }

        /// <summary>The object at a path of names from a root down; "name[i]" picks the i-th of same-named siblings.</summary>
        public static GameObject find(string pPath)
        {
            // Slashes at either end are ignored; the first name is matched among the roots,
            // skipping null ones, and each later name among the children of the previous match,
            // active or not.
            string[] names = pPath.Trim('/').Split('/');
            Transform[] candidates = Engine.AllRootObjects().Where(r => r != null).Select(r => r.transform).ToArray();
            Transform found = null;
            foreach (string segment in names)
            {
                string name = segment;
                int index = 0;
                int bracket = segment.LastIndexOf('[');
                // "Button[1]" becomes name "Button", index 1, the second sibling of that name; a
                // bracket at position 0 or a non-number inside leaves the whole segment as the
                // name, with index 0.
                if (bracket > 0 && segment.EndsWith("]") && int.TryParse(segment.Substring(bracket + 1, segment.Length - bracket - 2), out index))
                    name = segment.Substring(0, bracket);
                found = candidates.Where(t => t.name == name).Skip(index).FirstOrDefault();
                if (found == null) return null;
                candidates = Enumerable.Range(0, found.childCount).Select(found.GetChild).ToArray();
            }
            return found.gameObject;
        }

        /// <summary>A touch on the object at pPath: the finger lands in one frame and lifts in the next.</summary>
        public static string tap(string pPath)
        {
            GameObject target = find(pPath);
            if (target == null) return "tap: no object at " + pPath;
            // The answer is null for a plain tap; said turns it into the printed result.
            string why = EventSystem.SimulateTap(target);
            // Two frames, one for the finger landing and one for it lifting, run only when the
            // touch reaches something.
            if (!EventSystem.TouchesNothing(why)) frames(2);
            return said("tap", "tapped " + pPath, pPath, why);
        }

        /// <summary>The finger lands on the object at pPath, stays for pSeconds of frames and lifts in the frame after.</summary>
        public static string hold(string pPath, float pSeconds)
        {
            GameObject target = find(pPath);
            if (target == null) return "hold: no object at " + pPath;
            string why = EventSystem.SimulatePress(target);
            // When the press reaches nothing, no time passes and nothing is released.
            if (EventSystem.TouchesNothing(why)) return said("hold", "", pPath, why);
            wait(pSeconds);
            EventSystem.SimulateRelease();
            // The frame after the release is the one in which the finger lifts.
            frames(1);
            return said("hold", "held " + pPath + " for " + pSeconds + " s", pPath, why);
        }

        // What a touch command prints given the event system's answer.
        private static string said(string pCommand, string pDone, string pPath, string pWhy)
        {
            // Null means the touch went through; "no handler" still counts as done, and any other
            // answer is printed as an error for the path.
            if (pWhy == null) return pDone;
            if (pWhy == "no handler") return pDone + " (no pointer handler there: a touch on the screen)";
            return pCommand + ": " + pPath + " " + pWhy;
        }

        public static string type(string pPath, string pText)
        {
            GameObject target = find(pPath);
            if (target == null) return "type: no object at " + pPath;
            InputField field = target.GetComponent<InputField>();
            if (field == null) return "type: no input field at " + pPath;
            if (!target.activeInHierarchy) return "type: " + pPath + " is inactive";
            // The text is set directly and end-of-edit is then raised with it, as if a player had
            // typed it and left the field.
            field.text = pText;
            field.onEndEdit.Invoke(pText);
            return "typed into " + pPath;
        }

        public static string show(string pPath)
        {
            StringBuilder sb = new StringBuilder();
            // With no path, every active root and its active children are listed.
            if (pPath.Length > 0)
            {
                GameObject target = find(pPath);
                if (target == null) return "show: no object at " + pPath;
                // A hidden parent hides the object with it: nothing under pPath is on screen.
                if (!target.activeInHierarchy) return "show: " + pPath + " is hidden (it or a parent is inactive)";
                describe(target.transform, pPath.Trim('/'), sb);
            }
            else
            {
                foreach (GameObject root in Engine.AllRootObjects())
                {
                    if (root != null && root.activeSelf) describe(root.transform, root.name, sb);
                }
            }
            // Drops the newline after the last object.
            return sb.ToString().TrimEnd();
        }

        private static void describe(Transform pTransform, string pPath, StringBuilder pOut)
        {
            // An inactive object is left out together with everything under it.
            if (!pTransform.gameObject.activeSelf) return;
            StringBuilder line = new StringBuilder(pPath);
            Text text = pTransform.GetComponent<Text>();
            // Newlines are escaped so that each object stays on one output line.
            if (text != null && !string.IsNullOrEmpty(text.text)) line.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            Image image = pTransform.GetComponent<Image>();
            // Shown for filled images or any partial fill, to two decimals: 0.456 prints
            // "fill=0.46".
            if (image != null && (image.type == Image.Type.Filled || image.fillAmount < 1)) line.Append(" fill=").Append(image.fillAmount.ToString("0.##"));
            Toggle toggle = pTransform.GetComponent<Toggle>();
            if (toggle != null) line.Append(toggle.isOn ? " [on]" : " [off]");
            Button button = pTransform.GetComponent<Button>();
            if (button != null) line.Append(button.interactable ? " (button)" : " (button, not interactable)");
            InputField input = pTransform.GetComponent<InputField>();
            if (input != null) line.Append(" input=\"").Append(input.text).Append('"');
            pOut.AppendLine(line.ToString());
            // Counts the names seen so far among this object's children: children A, A, B print as
            // A, A[1], B.
            Dictionary<string, int> seen = new Dictionary<string, int>();
            for (int i = 0; i < pTransform.childCount; i++)
            {
                Transform child = pTransform.GetChild(i);
                // Same-named siblings are told apart as name[i], as tap and type take them.
                seen.TryGetValue(child.name, out int n);
                seen[child.name] = n + 1;
                describe(child, pPath + "/" + child.name + (n > 0 ? "[" + n + "]" : ""), pOut);
            }
        }
    }
}
