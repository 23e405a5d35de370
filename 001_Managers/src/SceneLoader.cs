/*
 * Base for scene components that prepare a scene once it has loaded. LoadScene saves the caller's
 * parameters and loads, behind the loading UI, the asset bundles the subclass names in RefAbs.
 * Scenes marked login first log in as guest, provided the network is up. The saved parameters then
 * go to the subclass hook OnLoadFinish0, and the menu guide for the current scene runs last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Util;

namespace Managers
{
    public class SceneLoader : MonoBehaviour
    {
        [SerializeField]
        bool login = false;

        Dictionary<string, object> loadParam;
        
        public void LoadScene(Dictionary<string, object> param)
        {
            List<string> abNames = RefAbs();
            this.loadParam = param;
            
            if (abNames.Count > 0)
            {
                AbLoadingTask abTask = new AbLoadingTask(abNames);
                // The scene finishes whatever the bundle load result.
                GameManager.GetUIManager().StartLoading((bool res) =>
                {
                    OnLoadFinish();
                },
                new List<LoadingTask> { abTask }, "txt_load_scene");
            }
            else
            {
                OnLoadFinish();
            }
        }

        protected void OnLoadFinish()
        {
            LogUtil.Log("OnLoadFinish()...", "SceneLoader");
            if (login && NetManager.Connected())
            {
                //每次加载场景后 向后台请求用户信息
                DataManager.GetInst().LoginGuest(DoLoadFinish);
            }
            else
            {
                // Passes 0 as the player id when no login is made.
                DoLoadFinish(0);
            }
        }

        void DoLoadFinish(int playerId)
        {
            // The hook runs before the guide, so the scene setup is in place when the guide
            // starts.
            OnLoadFinish0(loadParam);
            string sceneName = LoadSceneManager.GetInst().CurrentSceneName();
            GuideManager.GetInst().MenuGuide(sceneName);
        }

        protected virtual void OnLoadFinish0(Dictionary<string, object> param)
        {}

        protected virtual List<string> RefAbs()
        {
            return new List<string>();
        }


    }


}
