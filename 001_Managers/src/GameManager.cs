/*
 * Boots the game. This MonoBehaviour creates each manager as a child GameObject, picks server
 * settings and runs the managers' start-up as a chain of stages. Awake stores the static instance
 * that the Get accessors use. It then either calls InitGame or, when taptap is set, adds one more
 * extra manager, turns Unity Analytics off and does not call InitGame. InitGame settles the
 * environment, from a remote text file when net is on, and calls Init. Init creates the managers
 * and runs base pre-init, base init, extra pre-init and extra init, each stage handing the next
 * one over as its completion callback and ending in EnterGame.
 */
using System;
using System.Collections.Generic;
using Nice.Proto;
using UnityEngine;
using BaseUI;
using UnityEngine.Analytics;


namespace Managers
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Name of the prefab that EnterGame instantiates from base.ab; if it is empty, that step
        /// is skipped.
        /// </summary>
        [SerializeField] private string gameCtrlName;

        /// <summary>
        /// When set, the resource and JSON hot-update managers are added to the base set.
        /// </summary>
        [SerializeField] private bool hotUpdate;

        /// <summary>
        /// Enables the remote config fetch and NetManager; IsOnline reports this value.
        /// </summary>
        [SerializeField] private bool net;

        [SerializeField] private bool taptap;

        /// <summary>
        /// Serialized default, which is overwritten once the remote config loads successfully.
        /// </summary>
        [SerializeField] private GameEnv env;

        /// <summary>
        /// Made active only in the test environment.
        /// </summary>
        [SerializeField] private GameObject debug;

        /// <summary>
        /// Extra managers, looked up with isBase false.
        /// </summary>
        private Dictionary<Type, IManager> managerDic;

        /// <summary>
        /// Set in Awake; every static accessor dereferences it.
        /// </summary>
        public static GameManager instance;

        private Dictionary<Type, IManager> baseManagerDic;

        /// <summary>
        /// Types created as extra managers; its Count also sizes the loading task in
        /// BaseManagerInit.
        /// </summary>
        private List<Type> externManager;

        /// <summary>
        /// Five extra managers are listed up front, and Awake may add one more before any of them
        /// is created.
        /// </summary>
        public GameManager()
        {
            managerDic = new Dictionary<Type, IManager>();
            baseManagerDic = new Dictionary<Type, IManager>();

            externManager = new List<Type>();
            externManager.Add(typeof(DataManager));
            externManager.Add(typeof(LoadSceneManager));
            externManager.Add(typeof(GuideManager));
            externManager.Add(typeof(AudioManager));
            externManager.Add(typeof(GlobalEventManager));
        }

        private void Awake()
        {
            // GetComponent returns the first GameManager component on this GameObject.
            instance = this.gameObject.GetComponent<GameManager>();
            if (taptap)
            {
                externManager.Add(typeof(TapTapManager));

                Analytics.enabled = false;
                Analytics.deviceStatsEnabled = false;
                Analytics.initializeOnStartup = false;
                Analytics.limitUserTracking = false;
                UnityEngine.Analytics.PerformanceReporting.enabled = false;
            }
            else
            {
                InitGame();
            }
        }

        public bool IsOnline()
        {
            return net;
        }


        //初始化游戏
        public void InitGame()
        {
            Util.TimeRecorder.CreateRecord("GameStart");
            Util.TimeRecorder.CreateRecord("RemoteConfig");
            // With net on, the environment comes from a remote text file and Init runs from
            // RemoteConfigLoadFinish; otherwise the serialized env is applied straight away.
            if (net)
            {
                StartCoroutine(Util.HttpUtil.GetWebContent("http://203.0.113.10:8080/splendor/us/1.txt",
                    RemoteConfigLoadFinish, new Dictionary<string, object>()));
            }
            else
            {
                UseLocalConfig();
                Init();
            }
        }

        private void UseLocalConfig()
        {
            // The environment selects the server address and resource root written into
            // GameConfig.
            if (env == GameEnv.test)
            {
                Util.GameConfig.SERVER_IP = "192.168.4.9";
                Util.GameConfig.RES_SERVER = "http://192.168.4.9:8080/splendor/us/";
            }
            else
            {
                Util.GameConfig.SERVER_IP = "203.0.113.10";
                Util.GameConfig.RES_SERVER = "http://203.0.113.10:8080/splendor/us/";
            }

            debug.SetActive(env == GameEnv.test);
        }

        private void RemoteConfigLoadFinish(bool res, string config, Dictionary<string, object> param)
        {
            if (res)
            {
                // Only the text "2", after trimming, selects prod, and any other successful
                // response selects test. On failure env keeps its serialized value. In both cases
                // config is applied and Init runs, so start-up continues without the remote file.
                if (config.Trim().Equals("2"))
                {
                    env = GameEnv.prod;
                }
                else
                {
                    env = GameEnv.test;
                }
            }

            UseLocalConfig();
            Util.TimeRecorder.RecordEnd("RemoteConfig");
            Init();
        }

        /// <summary>
        /// The lookup uses the type passed in, not T: an unknown type throws KeyNotFoundException
        /// from the dictionary, and a mismatched T throws InvalidCastException.
        /// </summary>
        public T GetManager<T>(Type type, bool isBase = false) where T : IManager
        {
            if (isBase)
            {
                return (T) baseManagerDic[type];
            }

            return (T) managerDic[type];
        }

        public void CreateManager(Type type, bool isBase)
        {
            // The GameObject is named after the type and carries it as its component, which is
            // then fetched as IManager. Parenting it under this object means the DontDestroyOnLoad
            // call in Init also keeps it.
            GameObject gameObject = new GameObject(type.Name, type);
            gameObject.transform.parent = this.transform;

            if (isBase)
            {
                baseManagerDic[type] = gameObject.GetComponent<IManager>();
            }
            else
            {
                managerDic[type] = gameObject.GetComponent<IManager>();
            }
        }

        /// <summary>
        /// Order matters: every manager must exist before BaseManagerPerInit takes a snapshot of
        /// baseManagerDic.Values and before BaseManagerInit counts both dictionaries.
        /// </summary>
        public void Init()
        {
            //管理器防止被销毁
            DontDestroyOnLoad(this.gameObject);

            //base预初始化 处理事件分发
            LoadBaseManagers();

            //外部预初始化
            LoadExtraManagers();

            //base 预初始化 直接分发
            BaseManagerPerInit();
        }

        public void LoadBaseManagers()
        {
            // Seven base managers are always created, plus NetManager with net and two more with
            // hotUpdate, so there are 7 to 10 in total.
            CreateManager(typeof(UIManager), true);
            CreateManager(typeof(EventManager), true);
            CreateManager(typeof(GameObjectManager), true);
            if (net)
            {
                CreateManager(typeof(NetManager), true);
            }

            CreateManager(typeof(HotUpdateManager), true);
            if (hotUpdate)
            {
                CreateManager(typeof(ResourceUpdateManager), true);
                CreateManager(typeof(JsonHotupdateManager), true);
            }

            CreateManager(typeof(LocalizationManager), true);
            CreateManager(typeof(ConfigManager), true);
            CreateManager(typeof(ObjectPoolManager), true);
        }

        public void LoadExtraManagers()
        {
            foreach (Type type in externManager)
            {
                CreateManager(type, false);
            }
        }

        public void BaseManagerPerInit()
        {
            // Each task list gets a snapshot of the managers, the event type that counts their
            // completion and the stage to run afterwards.
            ManagerPerInitTaskList task = new ManagerPerInitTaskList(new List<IManager>(baseManagerDic.Values), EventType.ManagerPreInitFinish,
                BaseManagerInit);
            task.StartExecute();
        }

        public void BaseManagerInit()
        {
            // Counts for the loading screen. Base pre-init has already finished when this runs, so
            // pre-init events remain only for the extra managers, while init events remain for
            // both sets. Example with net and hotUpdate on and taptap off: 5 pre-init events and 5
            // + 10 = 15 init events.
            EventLoadingTask loadingTask =
                new EventLoadingTask(new Dictionary<int, int>
                {
                    {EventType.ManagerPreInitFinish, externManager.Count},
                    {EventType.ManagerInitFinish, externManager.Count + baseManagerDic.Count}
                });
            GameManager.GetUIManager().StartLoading(null, new List<LoadingTask>() {loadingTask}, "[loading]");
            ManagerInitTaskList task = new ManagerInitTaskList(new List<IManager>(baseManagerDic.Values), EventType.ManagerInitFinish,
                ExtraManagerPerInit);
            task.StartExecute();
        }

        public void ExtraManagerPerInit()
        {
            ManagerPerInitTaskList task = new ManagerPerInitTaskList(new List<IManager>(managerDic.Values), EventType.ManagerPreInitFinish,
                ExtraManagerInit);
            task.StartExecute();
        }

        public void ExtraManagerInit()
        {
            ManagerInitTaskList task = new ManagerInitTaskList(new List<IManager>(managerDic.Values), EventType.ManagerInitFinish, EnterGame);
            task.StartExecute();
        }

        private void EnterGame()
        {
            Util.LogUtil.Log($"managerLoadFinish lisiten finish at {Util.TimeRecorder.GameStartTime()}", "GameManager");
            Util.TimeRecorder.RecordEnd("GameStart");
            Util.TimeRecorder.CreateRecord("GameLoader");
            // Only when a controller name is set: the prefab is instantiated from base.ab, which
            // GameObjectManager loads during its pre-init, under this object, and if it has a
            // SceneLoader, that loader loads its scene.
            if (!string.IsNullOrEmpty(gameCtrlName))
            {
                Util.TimeRecorder.PrintRecord("GameLoader");

                GameObject gameObj = GameObjectManager.DoCreateGameObjectInstance("base.ab",
                    gameCtrlName, this.gameObject);
                Util.TimeRecorder.PrintRecord("GameLoader");
                SceneLoader loader;
                bool loadRes = gameObj.TryGetComponent<SceneLoader>(out loader);
                Util.TimeRecorder.PrintRecord("GameLoader");
                if (loadRes)
                {
                    loader.LoadScene(null);
                    Util.TimeRecorder.PrintRecord("GameLoader");
                }
            }

            Util.TimeRecorder.RecordEnd("GameLoader");
            // Registered last, with waitCount 0, so every later ReconnectSucc dispatch calls
            // OnReconnectSucc.
            EventManager.GetInst()
                .ListenEvent(this, EventType.ReconnectSucc, OnReconnectSucc, 0);
        }

        private void OnReconnectSucc(Dictionary<string, object> param)
        {
            // The cached value is unboxed to int; a positive id sends a reconnect request, and
            // anything else does nothing.
            int playerId = (int) DataManager.GetInst().FindCacheData("playerId");
            Util.LogUtil.Log("OnReconnectSucc()...", "GameManager");
            if (playerId > 0)
            {
                NetManager.WriteProto(ProtoMessageID.ReconnectReq, new ReconnectReq() {PlayerId = playerId});
            }
        }

        /// <summary>
        /// Recursive over the whole hierarchy, because UnlistenAllObjListener only covers the exact
        /// object it is given.
        /// </summary>
        public static void Unlisten(GameObject gameObject)
        {
            GetEventManager().UnlistenAllObjListener(gameObject);
            foreach (Transform child in gameObject.transform)
            {
                Unlisten(child.gameObject);
            }
        }


        /// <summary>
        /// These accessors return base managers, except GetDataManager, which reads the extra set;
        /// all of them need instance to be set and Init to have run.
        /// </summary>
        public static EventManager GetEventManager()
        {
            return instance.GetManager<EventManager>(typeof(EventManager), true);
        }

        public static UIManager GetUIManager()
        {
            return instance.GetManager<UIManager>(typeof(UIManager), true);
        }

        public static NetManager GetNetManager()
        {
            return instance.GetManager<NetManager>(typeof(NetManager), true);
        }

        public static DataManager GetDataManager()
        {
            return instance.GetManager<DataManager>(typeof(DataManager));
        }
    }
}
