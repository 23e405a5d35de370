/*
 * Runs chains of tutorial guides defined by GuideConfig rows linked through prevGuideId.
 * LoadStageGuide creates a listener object for each first guide of a stage. When a listener's
 * trigger event arrives, GuideTrigger removes that listener and calls PlayGuide, after an optional
 * delay. PlayGuide spawns the guide's effects and acts according to guideType. GuideFinish,
 * reached through the GuideFinish event, saves progress, clears the effects and starts each
 * successor guide. The eventListeners root and the effects list are shared by these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BaseUI;
using Configs;
using DG.Tweening;
using DG.Tweening.Core;
using JetBrains.Annotations;
using Nice.Proto;
using UnityEngine;
using UnityEngine.Events;
using Util;
using EventType = Managers.EventType;

namespace Managers
{
    public class GuideManager:IManager
    {
        private GameObject eventListeners;
        private List<GameObject> effects=new List<GameObject>();
        public static GuideManager GetInst()
        {
            return GameManager.instance.GetManager<GuideManager>(typeof(GuideManager));
        }
        public override IEnumerator Initialize0()
        {
            yield return 0;
          
            // Registered here so that GuideFinish events from Guide items and from guide type 3
            // reach GuideFinish.
            GameManager.GetEventManager().ListenEvent(gameObject,EventType.GuideFinish,GuideFinish);
            InitializeFinish();
        }

        public void LoadStageGuide(int stageId)
        {
            // Each call makes a new root and replaces the field, and GuideTrigger only searches
            // under the current root. CreateListener needs this root, so it must run first.
            eventListeners = new GameObject("GuideEventListeners");
            foreach (GuideConfig guideConfig in GuideConfig.findAll(new Dictionary<string, object>
                     {
                         {"stageId", stageId},
                         {"prevGuideId", 0}
                     }))
            {
                CreateListener(guideConfig);
            }
        }

        public void CreateListener(GuideConfig guideConfig)
        {
            // The name "guide_{id}" (for example "guide_12") is the key GuideTrigger uses to find
            // and destroy this listener.
            GameObject eventListener = new GameObject(string.Format("guide_{0}", guideConfig.id));
            eventListener.transform.SetParent(eventListeners.transform);
            Dictionary<string, object> param = GameUtil.StringToMap(guideConfig.triggerParam);
            // The lambda captures guideConfig, so every listener triggers its own guide. The
            // parsed triggerParam is handed to ListenEvent along with it.
            GameManager.GetEventManager().ListenEvent(eventListener, guideConfig.triggerEventType,
                (Dictionary<string, object> msg) => { GuideTrigger(guideConfig); }, 0, param);
        }

        private void GuideFinish(Dictionary<string, object> param)
        {
            // The id is converted with ToString and then parsed, so a boxed int or a numeric
            // string both work. A null value becomes "", and int.Parse then throws.
            int guideId = int.Parse(param["guideId"]?.ToString() ?? "");
            GuideConfig guideConfig = GuideConfig.findById(guideId);
            // A recordId of 0 means this guide stores no progress. Otherwise the PlayerInfo under
            // key "0" is loaded, its GuideId is overwritten and it is saved back.
            if (guideConfig.recordId != 0)
            {
                PlayerInfo playerInfo = new PlayerInfo();
                GameManager.GetDataManager().Load("0", typeof(PlayerInfo),
                    PlayerInfo.Parser, ref playerInfo);
                playerInfo.GuideId = guideConfig.recordId;
                GameManager.GetDataManager().Save("0", playerInfo);
            }

            List<GuideConfig> configs = GuideConfig.findAll(new Dictionary<string, object>
            {
                {"prevGuideId", guideId}
            });
            // Effects of the finished guide are destroyed before the successors play, because
            // PlayGuide adds their new effects to this same list.
            foreach (GameObject effect in effects)
            {
                GameObjectManager.DestroyGameObject(effect);
            }
            effects.Clear();
            
            foreach (var config in configs)
            {
                // A triggerEventType of 0 starts the successor at once. Any other value waits for
                // that event through a new listener.
                if (config.triggerEventType == 0)
                {
                    GuideTrigger(config);
                }
                else
                {
                    CreateListener(config);
                }
            }
        }
        
        public void GuideTrigger(GuideConfig guideConfig)
        {
            GameManager.GetUIManager().BlockClick();
            // Guides started straight from GuideFinish have no listener object, so the lookup may
            // return null and is checked.
            Transform listener = eventListeners.transform.Find(String.Format("guide_{0}", guideConfig.id));
            if (listener)
            {
                GameObjectManager.DestroyGameObject(listener.gameObject);
            }
            

            if (guideConfig.delay == 0)
            {
                PlayGuide(guideConfig);

            }
            else
            {
                // A scale tween on the listener root serves as a timer of delay seconds. The root
                // is created with scale 1, so tweening to 1 changes nothing on screen.
                eventListeners.transform.DOScale(1, guideConfig.delay).OnComplete(delegate
                {
                    PlayGuide(guideConfig);
                });
            }
        }
        
        public void PlayGuide(GuideConfig guideConfig)
        {
            
            Dictionary<string, object> param = GameUtil.StringToMap(guideConfig.guideParam);
            // guideId is added so that Dialog and Guide items, and the event sent by case 3, can
            // report which guide finished.
            param["guideId"] = guideConfig.id;
            GuideEffect(guideConfig.id);
            switch (guideConfig.guideType)
            {
                case 1:
                    Dialog dialog = GameManager.GetUIManager()
                        .CreateUIItem<Dialog>("guide.ab","Dialog",null,param);
                    dialog.StartDialog();
                    break;
                case 2:
                    Guide guide =GameManager.GetUIManager()
                        .CreateUIItem<Guide>("guide.ab","Guide",null,param);
                    break;
                case 3:
                    // pos "100|-50" becomes anchoredPosition (100, -50) for the object at
                    // objectPath. That guide then finishes at once through the event.
                    string[] pos = (param["pos"]?.ToString() ?? "").Split("|");
                    Vector2 vector2 = new Vector2(float.Parse(pos[0]),float.Parse(pos[1]));
                    RectTransform target = GameManager.GetUIManager().FindByPath(param["objectPath"]?.ToString() ?? "");
                    target.anchoredPosition = vector2;
                    GameManager.GetEventManager().DispatchEvent(EventType.GuideFinish, param);
                    break;
                case 4:
                    // Type 4 calls GuideFinish directly, re-enables clicks and loads the scene
                    // named by "sceneName", passing the same params.
                    GuideFinish(param);
                    GameManager.GetUIManager().ResetClick();
                    LoadSceneManager.GetInst().LoadScene(param["sceneName"].ToString(), param);
                    break;
                default:
                    break;
            }
        }

        public void MenuGuide(string sceneName)
        {
            
        }
        //指引render
        public void GuideEffect(int guideId)
        {
            // Only effType 1 is handled, creating a Glow. Each effect is recorded so that the next
            // GuideFinish destroys it.
            foreach (GuideEffectConfig effectConfig in GuideEffectConfig.findAll(new Dictionary<string, object>
                     {
                         {"guideId", guideId}
                     }))
            {
                Dictionary<string, object> param = GameUtil.StringToMap(effectConfig.effParam);
                switch (effectConfig.effType)
                {
                    case 1:
                        Glow glow = GameManager.GetUIManager().CreateUIItem<Glow>("mainmenu.ab","Glow",null,param);
                        effects.Add(glow.gameObject);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
