// Console stand-in for the Unity player: runs the frame loop and plays typed commands as taps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using DG.Tweening;
using Managers;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        private static readonly FieldInfo Callbacks = typeof(NetManager).GetField("callbacks", BindingFlags.Instance | BindingFlags.NonPublic);

        private const string Commands =
            "commands: tree [path], click <path> [link], type <path> <text>, select <path> <index>, toggle <path>, wait <seconds>, quit";

        public static int Main(string[] args)
        {
            StartOptions options;
            try
            {
                options = StartOptions.Parse(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(StartOptions.Usage);
                return 2;
            }

            Engine.LogSink = Console.WriteLine;
            StartScene.Build(options);
            Settle(0);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!Run(line))
                {
                    break;
                }
            }
            // The process ends with the game, as the Unity player's does, whatever threads the game left running.
            Environment.Exit(0);
            return 0;
        }

        /// <summary>Runs one command line, then the frames until the game settles; false on quit.</summary>
        public static bool Run(string line)
        {
            string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                return true;
            }
            string path = w.Length > 1 ? w[1] : null;
            string arg = w.Length > 2 ? w[2] : null;
            float wait = 0;
            switch (w[0])
            {
                case "quit":
                    return false;
                case "wait":
                    if (path == null || !float.TryParse(path, NumberStyles.Float, CultureInfo.InvariantCulture, out wait))
                    {
                        Console.WriteLine("usage: wait <seconds>");
                    }
                    break;
                case "tree":
                    GameObject top = path == null ? FindRoot("Canvas") : Find(path);
                    if (top == null || !top.activeInHierarchy)
                    {
                        Console.WriteLine(top == null ? "not found: " + path : "not active in hierarchy: " + path);
                    }
                    else
                    {
                        Tree(top, 0);
                    }
                    break;
                case "click":
                    Click(path, arg);
                    break;
                case "type":
                    TMP_InputField input = Reach<TMP_InputField>(path);
                    if (input != null)
                    {
                        input.text = arg ?? "";
                        input.onEndEdit.Invoke(input.text);
                    }
                    break;
                case "select":
                    TMP_Dropdown dropdown = Reach<TMP_Dropdown>(path);
                    if (dropdown != null && Number(arg, out float index))
                    {
                        dropdown.value = (int)index;
                    }
                    break;
                case "toggle":
                    Toggle toggle = Reach<Toggle>(path);
                    if (toggle != null)
                    {
                        toggle.isOn = !toggle.isOn;
                    }
                    break;
                default:
                    Console.WriteLine("unknown command; " + Commands);
                    break;
            }
            Settle(wait);
            return true;
        }

        private static bool Number(string text, out float value)
        {
            if (text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }
            Console.WriteLine("refused: a number is needed");
            value = 0;
            return false;
        }

        /// <summary>Runs `wait` seconds, then until 10 calm frames in a row (not loading, no tween or timer, no queued message, no reply awaited), within 120 s of simulated time.</summary>
        public static void Settle(float wait)
        {
            // Frames here advance by Engine.FrameTime per Step, and only while a command is being
            // settled, unlike the Unity player, whose frames run on their own against the wall
            // clock; a wait of 2 s thus runs as many Steps as 2 / FrameTime rounds up to.
            for (float t = 0; t < wait && !Engine.QuitRequested; t += Engine.FrameTime)
            {
                Step();
            }
            int calm = 0;
            for (float t = 0; calm < 10 && !Engine.QuitRequested; t += Engine.FrameTime)
            {
                if (t >= 120)
                {
                    Console.WriteLine("(not settled after 120 s)");
                    return;
                }
                Step();
                bool awaiting = AwaitingReply();
                if (awaiting)
                {
                    // A reply comes in real time: give the network a moment per frame.
                    Thread.Sleep(5);
                }
                bool quiet = !awaiting && !Loading() && DOTween.IsSettled() && !Engine.TimersRunning && (NetUtil.msgQueue == null || NetUtil.msgQueue.Count == 0);
                calm = quiet ? calm + 1 : 0;
            }
        }

        /// <summary>Whether the NetManager holds a reply callback for a sent request.</summary>
        private static bool AwaitingReply()
        {
            NetManager net = GameManager.instance == null ? null : GameManager.instance.GetComponentInChildren<NetManager>();
            return net != null && ((IDictionary)Callbacks.GetValue(net)).Count > 0;
        }

        /// <summary>Whether the game is loading: its managers' task lists run, or a loading screen shows.</summary>
        private static bool Loading()
        {
            GameObject loading = Find("UIRoot/LoadingUI(Clone)");
            return FindRoot("EventTaskListListener") != null || loading != null && loading.activeInHierarchy;
        }

        private static void Step()
        {
            Engine.Frame();
            lock (Engine.Errors)
            {
                Engine.Errors.Clear();
            }
        }

        private static GameObject FindRoot(string name)
        {
            return Engine.Roots.FirstOrDefault(r => r != null && r.name == name);
        }

        /// <summary>
        /// A path under Canvas, or one starting with a root object's name. A part `name#n` is the
        /// n-th of several siblings with that name (as `tree` shows them), counting from 1.
        /// </summary>
        private static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            GameObject canvas = FindRoot("Canvas");
            Transform t = canvas == null ? null : Walk(canvas.transform, path.Split('/'), 0);
            if (t != null)
            {
                return t.gameObject;
            }
            string[] parts = path.Split('/');
            GameObject root = FindRoot(parts[0]);
            t = root == null ? null : Walk(root.transform, parts, 1);
            return t == null ? null : t.gameObject;
        }

        private static Transform Walk(Transform t, string[] parts, int from)
        {
            for (int i = from; i < parts.Length && t != null; i++)
            {
                string[] nameAndIndex = parts[i].Split('#');
                int n = nameAndIndex.Length > 1 && int.TryParse(nameAndIndex[1], out int k) ? k : 1;
                t = Children(t).Where(c => c.name == nameAndIndex[0]).Skip(n - 1).FirstOrDefault();
            }
            return t;
        }

        private static IEnumerable<Transform> Children(Transform t)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                yield return t.GetChild(i);
            }
        }

        private static void Tree(GameObject go, int depth, string label = null)
        {
            Console.WriteLine(new string(' ', depth * 2) + (label ?? go.name) + Describe(go));
            foreach (Transform child in Children(go.transform))
            {
                List<Transform> named = Children(go.transform).Where(c => c.name == child.name).ToList();
                if (child.gameObject.activeSelf)
                {
                    Tree(child.gameObject, depth + 1, named.Count > 1 ? child.name + "#" + (named.IndexOf(child) + 1) : null);
                }
            }
        }

        private static string Describe(GameObject go)
        {
            List<string> parts = new List<string>();
            TMP_Text text = go.GetComponent<TMP_Text>();
            if (text != null)
            {
                parts.Add("text=" + Quote(text.text));
            }
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                string why = Blocked(go, button);
                parts.Add(why == null ? "button" : "button (blocked: " + why + ")");
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                parts.Add("toggle=" + (toggle.isOn ? "on" : "off"));
            }
            Slider slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                parts.Add("slider=" + slider.value.ToString(CultureInfo.InvariantCulture));
            }
            TMP_InputField input = go.GetComponent<TMP_InputField>();
            if (input != null)
            {
                parts.Add("input=" + Quote(input.text));
            }
            TMP_Dropdown dropdown = go.GetComponent<TMP_Dropdown>();
            if (dropdown != null)
            {
                List<string> options = dropdown.options.Select(o => o.text).ToList();
                string shown = dropdown.value >= 0 && dropdown.value < options.Count ? options[dropdown.value] : "";
                parts.Add("dropdown=" + dropdown.value + ":" + shown + " [" + string.Join("|", options) + "]");
            }
            Image image = go.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                parts.Add("sprite=" + image.sprite.name);
            }
            return parts.Count == 0 ? "" : " " + string.Join(" ", parts);
        }

        private static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
        }

        private static void Click(string path, string link)
        {
            GameObject go = Find(path);
            if (go == null || go.GetComponent<Button>() != null || go.GetComponent<IPointerClickHandler>() == null)
            {
                Button button = Reach<Button>(path);
                if (button != null)
                {
                    button.onClick.Invoke();
                }
                return;
            }
            IPointerClickHandler handler = Reach<IPointerClickHandler>(path);
            float index = 0;
            if (handler != null && (link == null || Number(link, out index)))
            {
                if (link != null)
                {
                    Input.mousePosition = new Vector3(index, 0, 0);
                }
                handler.OnPointerClick(new PointerEventData());
            }
        }

        /// <summary>The component a tap on path would reach, or null after saying why the tap is refused.</summary>
        private static T Reach<T>(string path) where T : class
        {
            GameObject go = Find(path);
            string why = go == null ? "not found"
                : !go.activeInHierarchy ? "not active in hierarchy"
                : go.GetComponent<T>() == null ? "no " + typeof(T).Name
                : Blocked(go, go.GetComponent<T>() as Selectable);
            if (why != null)
            {
                Console.WriteLine("refused: " + path + ": " + why);
                return null;
            }
            return go.GetComponent<T>();
        }

        /// <summary>Why a tap on go (with the Selectable, if any) would not reach it, or null.</summary>
        private static string Blocked(GameObject go, Selectable selectable)
        {
            // Only the interactable flags, the CanvasGroups up the parent chain and an active
            // Canvas/FullMask decide whether a tap gets through here, unlike Unity, where the
            // EventSystem raycasts from the pointer position against every graphic that overlaps
            // it.
            if (selectable != null && !selectable.interactable)
            {
                return "not interactable";
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group == null)
                {
                    continue;
                }
                if (selectable != null && !group.interactable)
                {
                    return "CanvasGroup on " + t.name + " not interactable";
                }
                if (!group.blocksRaycasts)
                {
                    return "CanvasGroup on " + t.name + " has blocksRaycasts off";
                }
                if (group.ignoreParentGroups)
                {
                    break;
                }
            }
            GameObject canvas = FindRoot("Canvas");
            Transform mask = canvas == null ? null : canvas.transform.Find("FullMask");
            if (mask != null && mask.gameObject.activeInHierarchy && !Under(go.transform, mask))
            {
                return "covered by FullMask";
            }
            return null;
        }

        private static bool Under(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent)
            {
                if (t == ancestor)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
