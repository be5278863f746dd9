/*
 * Runs the app without a window, driven by typed lines. Main reads the settings, registers the
 * scene builders and loads the launch scene. It then loops, running one frame per pass and at most
 * one typed line per pass. A background thread feeds console lines into a queue that the loop
 * drains. Commands.Run parses a line, finds its objects by path and calls their UI event handlers
 * directly, then returns text to print and a number of frames to let pass before the next line.
 * Touch and touchpad commands run extra frames inside the call, and the last hovered object is
 * kept between calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does Unity's part for the scripts: loads the first scene, runs the frames, and takes the user's input as typed lines.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Register must run before LoadScene below: it stores the settings that the scene
            // builders read, and it maps each scene name to its builder.
            Scenes.Register(Settings.Read(args));
            // Two threads share the queue. The reader adds to it, and the frame loop takes with
            // TryTake, which returns at once when nothing is queued, so frames keep running while
            // input is idle.
            var lines = new BlockingCollection<string>();
            // The reader is a background thread, so a Console.ReadLine still waiting for input
            // does not keep the process alive once the loop ends.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                // End of input (ReadLine returns null) becomes a final quit line, so a closed
                // input stream ends the run the same way a typed quit does.
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            SceneManager.LoadScene(Scenes.Launch);
            // Frames still to run before the next line is taken. It is set from the frames Run
            // returns, and only wait gives a non-zero value.
            int waitFrames = 0;
            while (!Application.isQuitting)
            {
                Engine.Frame();
                // Lines stay queued while this counts down. After "wait 3", the next three passes
                // only count from 3 down to 0, and the following line is taken on the fourth pass,
                // after four more frames.
                if (waitFrames > 0) waitFrames--;
                else if (lines.TryTake(out var line))
                {
                    var (output, frames) = Commands.Run(line);
                    // Commands with nothing to print return an empty string, so no blank line is
                    // written.
                    if (output.Length > 0) Console.WriteLine(output);
                    waitFrames = frames;
                }
                // Integer division gives a 33 ms pause, which is about 30 passes a second plus the
                // time each frame takes.
                Thread.Sleep(1000 / 30);
            }
        }
    }

    /// <summary>
    /// The typed input: click, type, drag, hover, choose, pan, pinch, touchpad, screen, tree, wait, quit (see README).
    /// PATH is a GameObject.Find path whose names may end in #N: the Nth active object of that name.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// The object the simulated pointer is over. It is kept across Run calls so the next hover
        /// can send it the exit event first.
        /// </summary>
        static GameObject hovered;

        /// <summary>The touchpad plug-in stand-in's input (stubs/InputSourceWin).</summary>
        [DllImport("InputSourceWin")]
        static extern void SetLastInput(InputSourceWin.DeviceKind device, InputSourceWin.GestureKind gesture, float deltaX, float deltaY, float zoomDelta);

        /// <summary>What to print, and how many frames to wait before the next line.</summary>
        public static (string output, int frames) Run(string line)
        {
            // The line splits into at most two parts, the command word and the rest. The rest
            // keeps its inner spaces, so multi-word arguments reach the handlers whole.
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // A blank or all-space line does nothing and sets no wait.
            if (words.Length == 0) return ("", 0);
            var rest = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "click":
                        // A point on the object: "click PATH DX DY" clicks that far from its position.
                        var clicked = rest.Split(' ');
                        // The offset form needs at least three words whose last two parse as
                        // numbers. For example, "click Canvas/Ok 10 -5" clicks Canvas/Ok at (10,
                        // -5) from its position, while "click 1 2" looks for a path named "1 2".
                        // Any path whose last two words are numbers is read as a path plus an
                        // offset.
                        if (clicked.Length > 2 && float.TryParse(clicked[^2], out var dx) && float.TryParse(clicked[^1], out var dy))
                            Click(Find(string.Join(" ", clicked.SkipLast(2))), new Vector2(dx, dy));
                        else Click(Find(rest));
                        return ("", 0);
                    case "type":
                        // Only the first word is the path, so an input field's path cannot hold a
                        // space. Everything after it is the text, and giving no text empties the
                        // field.
                        var typed = rest.Split(' ', 2);
                        var input = Find(typed[0]).GetComponent<TMP_InputField>() ?? throw new InputError(typed[0] + " is not an input field");
                        input.text = typed.Length > 1 ? typed[1] : "";
                        // End of edit is raised by hand with the new text, so its listeners run as
                        // they would after the user finished typing.
                        input.onEndEdit.Invoke(input.text);
                        return ("", 0);
                    case "drag":
                        // The last two words are the drag delta and the rest is the path. A
                        // non-numeric delta throws FormatException, which is printed as an error.
                        var parts = rest.Split(' ');
                        Drag(Find(string.Join(" ", parts.SkipLast(2))), new Vector2(float.Parse(parts[^2]), float.Parse(parts[^1])));
                        return ("", 0);
                    case "hover": Hover(rest.Length > 0 ? Find(rest) : null); return ("", 0);
                    case "choose":
                        var chosen = rest.Split(' ');
                        // The last word is the option index and the rest is the dropdown's path.
                        // For example, "choose Canvas/Type 1" picks the second option.
                        var dropdownPath = string.Join(" ", chosen.SkipLast(1));
                        (Find(dropdownPath).GetComponent<TMP_Dropdown>() ?? throw new InputError(dropdownPath + " is not a dropdown")).value = int.Parse(chosen[^1]);
                        return ("", 0);
                    case "pan": case "pinch":
                        // Four numbers are expected: the point's x and y, then a and b for Touch.
                        // Fewer throw IndexOutOfRangeException and a non-number throws
                        // FormatException; both are only printed.
                        var n = rest.Split(' ').Select(float.Parse).ToArray();
                        Touch(words[0] == "pinch", new Vector2(n[0], n[1]), n[2], n[3]);
                        return ("", 0);
                    case "touchpad":
                        var gesture = rest.Split(' ');
                        // Any first word other than pinch is taken as a pan. "touchpad pan 5 -3"
                        // sends deltas (5, -3) and no zoom, and "touchpad pinch 0.2" sends zoom
                        // 0.2 and no deltas.
                        var pinch = gesture[0] == "pinch";
                        SetLastInput(InputSourceWin.DeviceKind.Touchpad, pinch ? InputSourceWin.GestureKind.Pinch : InputSourceWin.GestureKind.Pan, pinch ? 0 : float.Parse(gesture[1]), pinch ? 0 : float.Parse(gesture[2]), pinch ? float.Parse(gesture[1]) : 0);
                        // The gesture is set for exactly the one frame run here and then cleared,
                        // so later frames of the main loop see no touchpad input.
                        Engine.Frame();
                        SetLastInput(InputSourceWin.DeviceKind.Unknown, InputSourceWin.GestureKind.None, 0, 0, 0);
                        return ("", 0);
                    case "screen":
                        var size = rest.Split(' ');
                        Screen.width = int.Parse(size[0]);
                        Screen.height = int.Parse(size[1]);
                        return ("", 0);
                    case "tree": return (Tree(rest), 0);
                    // The count goes back to Main, which holds the next line back for that many
                    // frames.
                    case "wait": return ("", int.Parse(rest));
                    case "quit": Application.Quit(); return ("", 0);
                    // An unknown word is returned as output rather than thrown, so it is neither
                    // logged nor prefixed with error.
                    default: return ("unknown command: " + words[0], 0);
                }
            }
            catch (Exception e)
            {
                // A handler's exception is logged as Unity logs it; a mistyped line only printed.
                if (!(e is InputError || e is FormatException || e is IndexOutOfRangeException)) Debug.LogException(e.InnerException ?? e);
                // When there is an inner exception, its message is shown, so a wrapped failure
                // prints its cause rather than the wrapper's message.
                return ("error: " + (e.InnerException ?? e).Message, 0);
            }
        }

        /// <summary>
        /// Marks a mistake in the typed line itself: nothing at the path, the wrong component, or a
        /// button that is not interactable. Run prints these without logging them.
        /// </summary>
        class InputError : Exception { public InputError(string message) : base(message) { } }

        /// <summary>As GameObject.Find, and a name ending in #N (that no object has) takes the Nth active object of that name (under each parent).</summary>
        static GameObject Find(string path)
        {
            // Null until the first part is read. The first part is matched against every Transform
            // in the scene, and each later part against the children of the previous matches.
            IEnumerable<Transform> found = null;
            foreach (var part in path.Split('/'))
            {
                // Only a # after the first character marks a count. So "Item#2" means the name
                // Item with N of 2, while "#2" is a plain name.
                var mark = part.LastIndexOf('#');
                var name = mark > 0 ? part.Substring(0, mark) : part;
                IEnumerable<Transform> Named(IEnumerable<Transform> all)
                {
                    var active = all.Where(t => t.gameObject.activeInHierarchy).ToList();
                    // An exact name wins. If an active object is literally named "Item#2", it is
                    // taken; otherwise the second active Item is taken. Without a mark, only exact
                    // names match.
                    if (mark <= 0 || active.Any(t => t.name == part)) return active.Where(t => t.name == part);
                    // Skip(N - 1).Take(1) keeps the Nth match. "#0" also gives the first, because
                    // a negative Skip skips nothing, and an N past the count gives nothing. A
                    // non-numeric N throws FormatException.
                    return active.Where(t => t.name == name).Skip(int.Parse(part.Substring(mark + 1)) - 1).Take(1);
                }
                // Named runs once per parent, so "List/Item#2" takes the second active Item under
                // each List. ToList fixes each step's matches before the next part is read.
                found = found == null ? Named(UnityEngine.Object.FindObjectsOfType<Transform>()) : found.SelectMany(t => Named(t.Cast<Transform>())).ToList();
            }
            // The first remaining match is returned. If there is none, InputError is thrown and
            // Run prints it.
            return found?.FirstOrDefault()?.gameObject ?? throw new InputError("no active object at " + path);
        }

        /// <summary>The pointer leaves the object it was over, and enters the target (none: it only leaves).</summary>
        static void Hover(GameObject target)
        {
            // The exit goes to the old object before the field changes. A destroyed object tests
            // false, so it gets no exit. Each handler gets fresh event data at that object's
            // position.
            if (hovered) foreach (var h in hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(Pointer(hovered));
            hovered = target;
            if (target) foreach (var h in target.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(Pointer(target));
        }

        /// <summary>One finger from the point moved by (dx, dy), or two fingers around it spread from one distance to the other, over a few frames.</summary>
        static void Touch(bool pinch, Vector2 point, float a, float b)
        {
            // Takes the first action that Enabled returns for the name. A scene without one fails
            // with InputError before any value is set.
            InputAction Action(string name) => InputAction.Enabled(name).FirstOrDefault() ?? throw new InputError("no touch input in this scene");
            var primary = Action("Zoom/PrimaryFingerPosition");
            var secondary = Action("Zoom/SecondaryFingerPosition");
            var contact = Action(pinch ? "Zoom/SecondaryTouchContact" : "Move/PrimaryTouchContact");
            // Pinch example with point (100, 100), a 50 and b 150: the fingers start at (75, 100)
            // and (125, 100) and end at (25, 100) and (175, 100), spreading from 50 to 150. Pan
            // example with a 20 and b -10: the primary finger moves from (100, 100) to (120, 90).
            primary.SetValue(pinch ? point - new Vector2(a / 2, 0) : point);
            secondary.SetValue(point + new Vector2(a / 2, 0));
            // The contact is pressed before the first frame, so the start positions are read with
            // it down. Two frames run at the end positions, and the release is left to the main
            // loop's next frame.
            contact.Press(true);
            Engine.Frame();
            primary.SetValue(pinch ? point - new Vector2(b / 2, 0) : point + new Vector2(a, b));
            secondary.SetValue(point + new Vector2(b / 2, 0));
            Engine.Frame();
            Engine.Frame();
            contact.Press(false);
        }

        /// <summary>
        /// Position and press position both start at the object's transform position. Each call
        /// builds new data, so handlers share no pointer state between commands.
        /// </summary>
        static PointerEventData Pointer(GameObject target) => new PointerEventData(EventSystem.current) { position = target.transform.position, pressPosition = target.transform.position };

        public static void Click(GameObject target) => Click(target, Vector2.zero);

        /// <summary>
        /// A Button's onClick is invoked directly after its interactable check, and Button is left
        /// out of the click-handler loop so it does not fire twice. A non-interactable button
        /// throws before any handler runs. The offset only moves the pointer that the other
        /// handlers receive.
        /// </summary>
        static void Click(GameObject target, Vector2 offset)
        {
            var button = target.GetComponent<Button>();
            if (button != null)
            {
                if (!button.interactable) throw new InputError(target.name + " is not interactable");
                button.onClick.Invoke();
            }
            var pointer = Pointer(target);
            pointer.position += offset;
            foreach (var handler in target.GetComponents<IPointerClickHandler>().Where(h => !(h is Button))) handler.OnPointerClick(pointer);
        }

        /// <summary>
        /// Performs a single drag step: begin at the object's position with no delta, then apply
        /// the whole delta at once, then end. All handlers share one data object, so the end
        /// handlers see the moved position and the delta.
        /// </summary>
        public static void Drag(GameObject target, Vector2 delta)
        {
            var data = Pointer(target);
            foreach (var h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            data.delta = delta;
            data.position += delta;
            foreach (var h in target.GetComponents<IDragHandler>()) h.OnDrag(data);
            foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
        }

        /// <summary>The active objects under the path (every root without one), with their texts and colours; #N where a name repeats.</summary>
        public static string Tree(string path)
        {
            var text = new StringBuilder();
            void Walk(Transform t, int depth, string suffix)
            {
                // An object that is inactive in itself is skipped together with its whole subtree.
                if (!t.gameObject.activeSelf) return;
                // The label comes from a TMP text, else from an input field. The colour comes from
                // a Graphic, else from a SpriteRenderer.
                var label = t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<TMP_InputField>()?.text;
                var color = t.GetComponent<Graphic>()?.color ?? t.GetComponent<SpriteRenderer>()?.color;
                var camera = t.GetComponent<Camera>();
                // The on/off state comes from a Toggle, else from a SwitchManager, and is printed
                // as [x] or [ ].
                var on = t.GetComponent<Toggle>()?.isOn ?? t.GetComponent<Michsky.UI.ModernUIPack.SwitchManager>()?.isOn;
                var sprite = t.GetComponent<Image>()?.sprite;
                var outline = t.GetComponent<Outline>();
                // Only the first inset TrueShadow is printed.
                var shadow = t.GetComponents<LeTai.TrueShadow.TrueShadow>().FirstOrDefault(s => s.Inset);
                // Indentation is two spaces per depth. For example, a depth-1 TMP text named Title
                // showing Hi in white prints as: Title "Hi" #FFFFFFFF, indented two spaces.
                text.Append(new string(' ', depth * 2)).Append(t.name).Append(suffix).Append(label != null ? " \"" + label + "\"" : "")
                    .Append(color != null ? " " + Hex(color.Value) : "").Append(on == null ? "" : on.Value ? " [x]" : " [ ]").Append(sprite ? " <" + sprite.name + ">" : "")
                    .Append(outline ? " outline " + Hex(outline.effectColor) : "").Append(shadow ? " shadow " + Hex(shadow.Color) : "")
                    .Append(camera ? $" at ({camera.transform.position.x:0.##}, {camera.transform.position.y:0.##}) size {camera.orthographicSize:0.##} {Hex(camera.backgroundColor)}" : "").AppendLine();
                // The same list of active children feeds both the walk and the #N suffixes. So for
                // a child of a printed object, N counts the same siblings that Find counts under
                // that parent.
                var children = t.Cast<Transform>().Where(c => c.gameObject.activeSelf).ToList();
                foreach (var child in children) Walk(child, depth + 1, Suffix(children, child));
            }
            // #N among the siblings of the same name, where there are several.
            string Suffix(List<Transform> siblings, Transform t)
            {
                // For example, three Item siblings print as Item#1, Item#2 and Item#3 in child
                // order, while a lone name gets no suffix.
                var same = siblings.Where(s => s.name == t.name).ToList();
                return same.Count > 1 ? "#" + (same.IndexOf(t) + 1) : "";
            }
            // With a path, the found object is the top line, at depth 0 and without a suffix.
            if (path.Length > 0) Walk(Find(path).transform, 0, "");
            else
            {
                // Roots are all Transforms with no parent. Their suffixes count inactive roots
                // too, though Walk prints only the active ones.
                var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToList();
                foreach (var root in roots) Walk(root, 0, Suffix(roots, root));
            }
            // TrimEnd drops the final line break.
            return text.ToString().TrimEnd();
        }

        /// <summary>
        /// Each channel is clamped to 0..1, scaled to 255, rounded and written as two hex digits.
        /// For (1, 0.5, 0, 1), the green channel gives 127.5, which Math.Round takes to the even
        /// 128, so the result is #FF8000FF.
        /// </summary>
        static string Hex(Color c) => "#" + string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => ((int)Math.Round(Mathf.Clamp01(v) * 255)).ToString("X2")));
    }
}
