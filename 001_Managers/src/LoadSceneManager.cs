/*
 * Switches scenes while managing asset bundles. LoadScene looks up the target SceneInfoConfig and
 * releases bundles of the current scene that the new one does not list, showing a loading UI until
 * every release has been reported. AfterReleaseAb then destroys the registered roots, closes
 * popups and loads the Unity scene. OnSceneLoaded promotes loadingScene to currentScene, loads its
 * bundles and cached audio behind another loading UI, and finally creates the scene's initer with
 * the stored params. The StartGame event starts the first load using GameParamConfig id 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BaseUI;
using Configs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Util;
using Action = Configs.Action;

namespace Managers
{
    public class LoadSceneManager : IManager
    {
        /// <summary>
        /// Objects registered through AddRoot are destroyed just before the next scene load, and
        /// the list is then cleared.
        /// </summary>
        private List<GameObject> destroyRoots=new List<GameObject>();
        /// <summary>
        /// CurrentSceneName returns this value once and then clears it.
        /// </summary>
        public string TestSceneName { get; set; }

        public void AddRoot(GameObject gameObject)
        {
            destroyRoots.Add(gameObject);
        }

        private SceneInfoConfig currentScene;
        private SceneInfoConfig loadingScene;
        private Dictionary<string, object> param;
        
        /// <summary>
        /// Stays null until a scene has been loaded or it is set from outside, and while null
        /// LoadScene releases nothing.
        /// </summary>
        public List<string> CurrentAbs { get; set; }
        public override IEnumerator PreInitialize0()
        {
            yield return 0; 
            // Subscribed in the pre-initialize phase, so it is in place before any scene load.
            SceneManager.sceneLoaded += OnSceneLoaded;
            PreInitializeFinish();
        }

        public override IEnumerator Initialize0()
        {
            yield return 0;
            GameManager.GetEventManager().ListenEvent(gameObject,EventType.StartGame,param =>
            {
                var openId = (string) param["openId"];
                GameParamConfig paramConfig = GameParamConfig.findById(1);
                LoadScene(paramConfig.param);
            },-1,null,ExecutePriority.Normal);
            InitializeFinish();
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            GameManager.GetUIManager().CloseAllUI();
            
            // Depends on LoadScene having set loadingScene before the Unity scene load.
            currentScene = loadingScene;
            loadingScene = null;
            // Both fields are ';' separated lists: "ui.ab;map.ab" gives two bundles.
            string[] abs = currentScene.abs.Split(";");
            string[] poolAudioNames =currentScene.poolAudios.Split(";");
            List<string> poolAudios = new List<string>(poolAudioNames);
            List<string> abList = new List<string>();
            foreach (var ab in abs)
            {
                abList.Add(ab);
            }

            AbLoadingTask abTask = new AbLoadingTask(abList);
            
            Dictionary<int, int> dic = new Dictionary<int, int>();
            // One AudioLoadFinish event completes this task. StartTask registers the listener
            // before OnStart begins loading the audio, so the event cannot arrive unheard.
            dic[GameEventType.AudioLoadFinish] = 1;
            EventLoadingTask eventTask = new EventLoadingTask(dic);
            eventTask.OnStart += () =>
            {
                AudioManager.GetInst().LoadCacheAudioClip(poolAudios);
            };
            // The bundles load first and the audio task second. The initer is created only if the
            // scene config names an initer path.
            GameManager.GetUIManager().StartLoading((bool res) =>
            {
                if (!string.IsNullOrEmpty(currentScene.initerPath))
                {
                    GameObjectManager.CreateGameObjectInstance<SceneLoader>(currentScene.initerPath,currentScene.initerName,null).LoadScene(param);
                }
            }, new List<LoadingTask>
            {
                abTask,
                eventTask
            }, "txt_load_scene");
        }

        public string CurrentSceneName()
        {
            if (TestSceneName != null)
            {
                string sceneName = TestSceneName;
                TestSceneName = null;
                return sceneName;
            }

            if (currentScene == null)
            {
                
                return "";
            }

            return currentScene.name;
        }
        public static LoadSceneManager GetInst()
        {
            return GameManager.instance.GetManager<LoadSceneManager>(typeof(LoadSceneManager));
        }

        public void LoadScene(string sceneName, Dictionary<string,object> param = null)
        {
            EventManager.GetInst().ClearChangeSceneClearListener();
            TimeRecorder.CreateRecord("LoadScene");
            this.param = param;
            loadingScene = SceneInfoConfig.findOne(new Dictionary<string, object>
            {
                {"name",sceneName}
            });
            
            var loadingAbsSet = new HashSet<string>(loadingScene.abs.Split(";"));
            if (currentScene != null)
            {
                string[] abs = currentScene.abs.Split(";");
                CurrentAbs = new List<string>(abs);
            }
            if (CurrentAbs!=null)
            {
                Dictionary<int, int> eventCounter = new Dictionary<int, int>();
                List<string> toRelease = new List<string>();
                // A current bundle is released only when the next scene does not list it. Current
                // "a;b;c" and next "b;d" release a and c.
                foreach (string curAb in CurrentAbs)
                {
                    if (loadingAbsSet.Contains(curAb))
                    {
                        continue;
                    }
                    toRelease.Add(curAb);
                }

                // In that example the loading UI waits for 2 ReleaseAbFinish events.
                eventCounter[EventType.ReleaseAbFinish] = toRelease.Count;
                Debug.Log($"release ass num {toRelease.Count}");
                EventLoadingTask eventTask = new EventLoadingTask(eventCounter);
                GameManager.GetUIManager().StartLoading((bool res) =>
                    {

                    }, new List<LoadingTask>
                    {
                        eventTask
                    }, "txt_clear_res");
                new ReleaseAbTaskList(toRelease, () =>
                {
                    AfterReleaseAb(sceneName);
                }).StartExecute();
            }
            else
            {
                // On the first load there is nothing to release, so the scene loads at once.
                AfterReleaseAb(sceneName);
            }
            

        }

        private void AfterReleaseAb(string sceneName)
        {
            TimeRecorder.PrintRecord("LoadScene");
            GameManager.GetUIManager().ClosePopup(null);
            foreach (var root in destroyRoots)
            {
                GameObjectManager.DestroyGameObject(root);
            }
            destroyRoots.Clear();
            TimeRecorder.RecordEnd("LoadScene");
            // The Unity load raises sceneLoaded, which continues in OnSceneLoaded.
            SceneManager.LoadScene(sceneName);
        }
    }
}
