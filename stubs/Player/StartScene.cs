// Console stand-in for the Unity player: the options and the starting scene that Unity would load.
using System;
using System.IO;
using System.Reflection;
using Managers;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class StartOptions
    {
        public string Ctrl = "MainMenuLoader";
        public bool Net;
        public bool TapTap;
        public bool HotUpdate;
        public GameEnv Env = GameEnv.test;
        public string Data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".splendor-player");

        public const string Usage =
            "usage: Player [--ctrl NAME] [--net] [--taptap] [--hot-update] [--env test|prod] [--data DIR]";

        /// <summary>Reads the command-line options; throws ArgumentException on a bad one.</summary>
        public static StartOptions Parse(string[] args)
        {
            StartOptions o = new StartOptions();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--ctrl": o.Ctrl = Value(args, ref i); break;
                    case "--net": o.Net = true; break;
                    case "--taptap": o.TapTap = true; break;
                    case "--hot-update": o.HotUpdate = true; break;
                    case "--env":
                        string env = Value(args, ref i);
                        if (env != "test" && env != "prod")
                        {
                            throw new ArgumentException("--env takes test or prod");
                        }
                        o.Env = env == "prod" ? GameEnv.prod : GameEnv.test;
                        break;
                    case "--data": o.Data = Value(args, ref i); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            return o;
        }

        private static string Value(string[] args, ref int i)
        {
            if (i + 1 >= args.Length)
            {
                throw new ArgumentException(args[i] + " needs a value");
            }
            return args[++i];
        }
    }

    public static class StartScene
    {
        /// <summary>The folder holding Splendor.slnx, found by walking up from the executable's folder.</summary>
        public static string RepositoryRoot()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Splendor.slnx")))
                {
                    return d.FullName;
                }
            }
            throw new InvalidOperationException("Splendor.slnx not found above " + AppContext.BaseDirectory);
        }

        /// <summary>Sets the data folders, installs the engine and creates the scene objects the code looks up.</summary>
        public static void Build(StartOptions o)
        {
            Directory.CreateDirectory(o.Data);
            // Unity's Application.persistentDataPath and streamingAssetsPath are read-only and
            // filled in by the player; this console player sets them itself, to the --data folder
            // and to the repository's StreamingAssets folder.
            Application.persistentDataPath = o.Data;
            Application.streamingAssetsPath = Path.Combine(RepositoryRoot(), "StreamingAssets");
            Engine.Install();

            GameObject canvas = Ui("Canvas", null);
            GameObject bgs = Ui("Bgs", canvas);
            GameObject initBg = Ui("InitBg", bgs);
            initBg.AddComponent<Image>();
            initBg.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 1600);
            Ui("UIRoot", canvas).AddComponent<CanvasGroup>();
            GameObject fullMask = Ui("FullMask", canvas);
            fullMask.AddComponent<Image>();
            fullMask.AddComponent<Button>();
            fullMask.SetActive(false);

            if (o.TapTap)
            {
                GameObject panel = Ui("PrivacyPolicyPanel", canvas);
                GameObject content = Ui("content", panel);
                content.SetActive(false);
                GameObject txt = Ui("txt", content);
                TextMeshProUGUI text = txt.AddComponent<TextMeshProUGUI>();
                text.text = "Please read the <link=\"1\">User Agreement</link> and the <link=\"2\">Privacy Policy</link>.";
                txt.AddComponent<LinkClicker>();
                PrivacyPolicyPanel p = panel.AddComponent<PrivacyPolicyPanel>();
                SetField(p, "content", content);
                SetField(p, "rejectBtn", Ui("rejectBtn", content).AddComponent<Button>());
                SetField(p, "confirmBtn", Ui("confirmBtn", content).AddComponent<Button>());
                SetField(p, "txt", text);
            }
            if (o.Ctrl == "StageSlnTest")
            {
                // The balance tool's scene shows the game status in this text.
                Ui("StatusTxt", canvas).AddComponent<TextMeshProUGUI>();
            }

            GameObject root = new GameObject("GameManager");
            // In Unity, Awake of a component added to an inactive object waits until the object is
            // activated, so the root stays inactive until every field below is set.
            root.SetActive(false);
            GameManager gm = root.AddComponent<GameManager>();
            GameObject debug = new GameObject("debug");
            debug.transform.SetParent(root.transform);
            SetField(gm, "gameCtrlName", o.Ctrl);
            SetField(gm, "net", o.Net);
            SetField(gm, "taptap", o.TapTap);
            SetField(gm, "hotUpdate", o.HotUpdate);
            SetField(gm, "env", o.Env);
            SetField(gm, "debug", debug);
            root.SetActive(true);
        }

        private static GameObject Ui(string name, GameObject parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent.transform);
            }
            return go;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .SetValue(target, value);
        }
    }
}
