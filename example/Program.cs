using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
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
            Scenes.Register(Settings.Read(args));
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            SceneManager.LoadScene(Scenes.Launch);
            int waitFrames = 0;
            while (!Application.isQuitting)
            {
                Engine.Frame();
                if (waitFrames > 0) waitFrames--;
                else if (lines.TryTake(out var line))
                {
                    var (output, frames) = Commands.Run(line);
                    if (output.Length > 0) Console.WriteLine(output);
                    waitFrames = frames;
                }
                Thread.Sleep(1000 / 30);
            }
        }
    }

    /// <summary>
    /// The typed input: click PATH, type PATH TEXT, drag PATH DX DY, tree [PATH], wait N, quit. PATH is a GameObject.Find path.
    /// </summary>
    public static class Commands
    {
        /// <summary>What to print, and how many frames to wait before the next line.</summary>
        public static (string output, int frames) Run(string line)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return ("", 0);
            var rest = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "click": Click(Find(rest)); return ("", 0);
                    case "type":
                        var typed = rest.Split(' ', 2);
                        var input = Find(typed[0]).GetComponent<TMP_InputField>() ?? throw new ArgumentException(typed[0] + " is not an input field");
                        input.text = typed.Length > 1 ? typed[1] : "";
                        input.onEndEdit.Invoke(input.text);
                        return ("", 0);
                    case "drag":
                        var parts = rest.Split(' ');
                        Drag(Find(parts[0]), new Vector2(float.Parse(parts[1]), float.Parse(parts[2])));
                        return ("", 0);
                    case "tree": return (Tree(rest), 0);
                    case "wait": return ("", int.Parse(rest));
                    case "quit": Application.Quit(); return ("", 0);
                    default: return ("unknown command: " + words[0], 0);
                }
            }
            catch (Exception e)
            {
                return ("error: " + (e.InnerException ?? e).Message, 0);
            }
        }

        static GameObject Find(string path) => GameObject.Find(path) ?? throw new ArgumentException("no active object at " + path);

        static PointerEventData Pointer(GameObject target) => new PointerEventData(EventSystem.current) { position = target.transform.position, pressPosition = target.transform.position };

        public static void Click(GameObject target)
        {
            var button = target.GetComponent<Button>();
            if (button != null)
            {
                if (!button.interactable) throw new InvalidOperationException(target.name + " is not interactable");
                button.onClick.Invoke();
            }
            foreach (var handler in target.GetComponents<IPointerClickHandler>().Where(h => !(h is Button))) handler.OnPointerClick(Pointer(target));
        }

        public static void Drag(GameObject target, Vector2 delta)
        {
            var data = Pointer(target);
            foreach (var h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            data.delta = delta;
            data.position += delta;
            foreach (var h in target.GetComponents<IDragHandler>()) h.OnDrag(data);
            foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
        }

        /// <summary>The active objects under the path (every root without one), with their texts.</summary>
        public static string Tree(string path)
        {
            var text = new StringBuilder();
            void Walk(Transform t, int depth)
            {
                if (!t.gameObject.activeSelf) return;
                var label = t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<TMP_InputField>()?.text;
                text.Append(new string(' ', depth * 2)).Append(t.name).Append(label != null ? " \"" + label + "\"" : "").AppendLine();
                foreach (Transform child in t) Walk(child, depth + 1);
            }
            if (path.Length > 0) Walk(Find(path).transform, 0);
            else foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Walk(root, 0);
            return text.ToString().TrimEnd();
        }
    }
}
