/*
 * Keeps the game's UI under the Canvas's UIRoot: full screens on a stack, popups in a list whose
 * last entry is the top, and loading screens kept above both. PreInitialize0 runs first; it finds
 * the canvas nodes and fits UIRoot's anchors to the screen's safe area. CreateUI pushes a screen,
 * and CloseUI pops it and shows the one beneath. PushPopup turns off interaction for UIRoot and
 * every older popup. ClosePopup gives interaction back to the new top popup or, when none is left,
 * to UIRoot.
 */
using System.Collections;
using System.Collections.Generic;
using Util;
using BaseUI;
using UnityEngine.Events;
using UnityEngine;
using DG.Tweening;

namespace Managers
{
    public class UIManager : IManager
    {
        private GameObject UIRoot;
        private GameObject Bgs;
        
        protected GameObject m_canvas;
        private GameObject fullMask;
        /// <summary>
        /// Its sizeDelta is passed to each new screen through ChangeBgSize.
        /// </summary>
        private UnityEngine.UI.Image initBg;
        private Stack<AbstractUI> uiStack = new Stack<AbstractUI>();
        private List<BasePopup> popupStack = new List<BasePopup>();
        /// <summary>
        /// These are raised to the last sibling whenever a screen is created, so they stay drawn on
        /// top.
        /// </summary>
        private List<LoadingUI> loadingUis = new List<LoadingUI>();
        /// <summary>
        /// Pre-incremented, so the first screen gets id 1.
        /// </summary>
        private int uiIdGen = 0;
        //相对于原型的scale
        private Vector2 scaleRatio;


        public override IEnumerator PreInitialize0()
        {
            m_canvas = GameObject.Find("Canvas");
            GameObject.DontDestroyOnLoad(m_canvas);
            // Node lookup runs only while UIRoot is unset. It needs a scene object named Canvas
            // with Bgs and UIRoot children.
            if (UIRoot == null)
            {
                Bgs = m_canvas.transform.Find("Bgs").gameObject;
                UIRoot = m_canvas.transform.Find("UIRoot").gameObject;
            }

            yield return 0;
            initBg = Bgs.transform.Find("InitBg").GetComponent<UnityEngine.UI.Image>();
            fullMask = m_canvas.transform.Find("FullMask").gameObject;
            fullMask.SetActive(false);
            
            // Converts the safe area from pixels to normalized anchors. On a 1080x1920 screen with
            // a safe area at (0, 60) sized 1080x1800, anchorMin is (0, 0.03125) and anchorMax is
            // (1, 0.96875).
            var rect = Screen.safeArea;
            var pos = rect.position;
            Vector2 anchorMax = rect.position + rect.size;
            pos.x /= Screen.width;
            pos.y /= Screen.height;
            anchorMax.x /= Screen.width;
            anchorMax.y /= Screen.height;
            // With that safe area, scaleRatio is (900/1080, 1600/1800), about (0.833, 0.889).
            scaleRatio = new Vector2(900/rect.size.x, 1600/rect.size.y);
            RectTransform rTransform = UIRoot.GetComponent<RectTransform>();
            rTransform.anchorMin = pos;
            rTransform.anchorMax = anchorMax;
            // Called last, after UIRoot's anchors are set.
            PreInitializeFinish();
        }

        public Vector2 SizeScale(Vector2 size)
        {
            // Divides by scaleRatio, so with the ratio above a size of (90, 160) becomes (108,
            // 180).
            return new Vector2(size.x/scaleRatio.x, size.y/scaleRatio.y);
        }
        
        public void BlockClick()
        {
            // Needs a CanvasGroup on UIRoot; clicks on anything under UIRoot stay off until
            // ResetClick.
            UIRoot.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        public void ResetClick()
        {
            UIRoot.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        public void ShowFullMask(UnityAction callback)
        {
            fullMask.SetActive(true);
            var mask = fullMask.GetComponent<UnityEngine.UI.Button>();
            // Earlier listeners are cleared, so a repeated call keeps only the latest callback.
            // One click hides the mask and runs that callback; a null callback is allowed.
            mask.onClick.RemoveAllListeners();
            mask.onClick.AddListener(() =>
            {
                fullMask.SetActive(false);
                callback?.Invoke();
            });
        }

        public void StartLoading(UnityAction<bool> finishCallback, List<LoadingTask> tasks, string text)
        {
            // Pooled loading screens are drawn last among UIRoot's children and tracked until
            // LoadingFinish removes and destroys them.
            LoadingUI loadingUi = ObjectPoolManager.GetInst().CreateGameObjectInstance<LoadingUI>("base.ab", "LoadingUI", UIRoot);
            loadingUi.gameObject.SetActive(true);
            loadingUi.transform.SetAsLastSibling();
            loadingUis.Add(loadingUi);
            loadingUi.StartLoad(tasks, finishCallback, text, true);
        }

        public void LoadingFinish(LoadingUI loadingUi)
        {
            loadingUis.Remove(loadingUi);
            GameObjectManager.DestroyGameObject(loadingUi.gameObject);
        }
        
        public T CreateUI<T>(UIFactory factory, Dictionary<string, object> param = null, UIIntroType introType = UIIntroType.None, bool playAudio = true, bool fromPool = true) where T:AbstractUI
        {
            T ui;
            // fromPool picks pooled or direct instantiation; both place the screen under UIRoot.
            if (fromPool)
            {
                ui = ObjectPoolManager.GetInst().CreateGameObjectInstance<T>(factory.AssetPath(), factory.UIName(), UIRoot);
            }
            else
            {
                ui = GameObjectManager.CreateGameObjectInstance<T>(factory.AssetPath(), factory.UIName(), UIRoot);
            }
            ui.ChangeBgSize(initBg.GetComponent<RectTransform>().sizeDelta);
            // The id and the push happen before Init, so the screen is already the top entry when
            // Init runs.
            ui.UiInstId = ++uiIdGen;
            uiStack.Push(ui);
            RectTransform r = ui.GetComponent<RectTransform>();
            // Move starts the screen one width to the right and slides it to the origin in 0.2 s.
            if (introType == UIIntroType.Move)
            {
                r.anchoredPosition = new Vector3(r.rect.width, 0, 0);
                r.DOAnchorPos(Vector3.zero, 0.2f);
            }

            if (playAudio)
            {
                AudioManager.GetInst().PlaySound(SoundType.openUI);
            }

            foreach (var loadingUi in loadingUis)
            {
                loadingUi.transform.SetAsLastSibling();
            }
            // Components are set up before Init receives param, and localization runs last.
            ui.InitComponent();
            ui.Init(param);
            LocalizationManager.Localize(ui.gameObject);
            return ui;
        }

        public void CloseUI(UIOutroType outroType = UIOutroType.None)
        {
            // The stack must not be empty, since Stack.Pop throws on an empty stack.
            AbstractUI currentUI = uiStack.Pop();
            RectTransform r = currentUI.GetComponent<RectTransform>();
            Sequence sequence = DOTween.Sequence();
            if (uiStack.Count != 0)
            {
                // The screen beneath is shown at once, while the closed one may still be sliding
                // out.
                uiStack.Peek().Show();
            }
            if (outroType == UIOutroType.Move)
            {
                Vector2 v = new Vector2(r.rect.width, 0);
                sequence.Append(r.DOAnchorPos(v, 0.3f));
            }
            // Listeners are removed before the animation, so the closing screen gets no events
            // while it slides.
            EventManager.GetInst().UnlistenAllObjListener(currentUI.gameObject);
            // Destruction is the sequence's last step: it comes after the 0.3 s slide for Move, or
            // right away when the sequence plays otherwise.
            sequence.AppendCallback(() =>
            {
                GameObjectManager.DestroyGameObject(currentUI.gameObject);
            });
            sequence.Play();
            AudioManager.GetInst().PlaySound(SoundType.closeUI);
        }
        public void CloseAllUI()
        {
            // Pops and destroys every screen without animation or sound. Entries whose objects are
            // already destroyed fail Unity's null check and are skipped.
            while (uiStack.Count > 0)
            {
                AbstractUI ui = uiStack.Pop();
                if (ui)
                {
                    GameObjectManager.DestroyGameObject(ui.gameObject);
                }
            }
        }

        public T PushPopup<T>(UIFactory factory, Dictionary<string, object> param = null, PopupAniType aniType = PopupAniType.None) where T : BasePopup
        {
            AudioManager.GetInst().PlaySound(SoundType.openPopup);
            // Created with init false so that initialization below runs only once for each pooled
            // instance.
            T popup = CreateUIItem<T>(factory.AssetPath(), factory.UIName(), UIRoot, param, false);
            UIRoot.GetComponent<CanvasGroup>().interactable = false;
            LocalizationManager.Localize(popup.gameObject);
            BasePopup basePopup = popup.gameObject.GetComponent<BasePopup>();
            // A pooled popup may already be set up; this check avoids a second InitComponent and a
            // duplicate close handler.
            if (!basePopup.IsComponentInited())
            {
                popup.InitComponent();
                basePopup.AddCloseEvent(() =>
                {
                    // The handler reads AniType at close time, so a reused popup closes with the
                    // type from its latest push.
                    ClosePopup(basePopup, basePopup.AniType);
                });
            }
            popup.Init(param);

            basePopup.AniType = aniType;
            // None, or any type not listed here, plays no intro.
            switch (aniType)
            {
                case PopupAniType.BottomAndScale:
                {
                    basePopup.PlayAni(new BottomAndScaleIntroAni(basePopup));
                    break;
                }
                case PopupAniType.ZoomIn:
                {
                    basePopup.PlayAni(new ZoomIn(basePopup));
                    break;
                }
                case PopupAniType.Bottom:
                {
                    basePopup.PlayAni(new BottomIntroAni(basePopup));
                    break;
                }
            }
   
            // Only the new popup stays interactable, and it becomes the last entry, the top.
            foreach (var openPopup in popupStack)
            {
                openPopup.SetInteractable(false);
            }
            popupStack.Add(popup);
            GameManager.GetEventManager().DispatchEvent(GameEventType.PopupCreated, null);
            return popup;
        }

        public void ChangeLocalization()
        {
            foreach (var ui in uiStack)
            {
                LocalizationManager.Localize(ui.gameObject);
            }
            foreach (var popup in popupStack)
            {
                LocalizationManager.Localize(popup.gameObject);
            }
        }

      
        public static UIManager GetInst()
        {
            return GameManager.GetUIManager();
        }

        public void ClosePopup(BasePopup popup = null, PopupAniType aniType = PopupAniType.None)
        {
            AudioManager.GetInst().PlaySound(SoundType.closePopup);
            // With no popup given, the top one is closed. With an empty list nothing is destroyed,
            // but the sound still plays and UIRoot's interaction is restored.
            if (popup == null && popupStack.Count > 0)
            {
                popup = popupStack[popupStack.Count - 1];
            }
            if (popup != null)
            {
                // The popup is removed before its outro plays, so the next popup regains
                // interaction at once.
                popupStack.Remove(popup);
                switch (aniType)
                {
                    // Both bottom styles share one outro, and the popup is destroyed when that
                    // outro's callback runs.
                    case PopupAniType.Bottom:
                    case PopupAniType.BottomAndScale:
                    {
                        popup.PlayAni(new BottomOutro(popup, () =>
                        {
                            GameObjectManager.DestroyGameObject(popup.gameObject);
                        }));
                      break;
                    }
                    case PopupAniType.ZoomIn:
                    {
                        popup.PlayAni(new ZoomOut(popup, () =>
                        {
                            GameObjectManager.DestroyGameObject(popup.gameObject);
                        }));
                        break;
                    }
                    // Any other type destroys the popup immediately.
                    default:
                    {
                        GameObjectManager.DestroyGameObject(popup.gameObject);
                        break;
                    }
                }
            }
            if (popupStack.Count == 0)
            {
                UIRoot.GetComponent<CanvasGroup>().interactable = true;
            }
            else
            {
                popupStack[popupStack.Count - 1].SetInteractable(true);
            }
        }

        public void CloseAllPopup()
        {
            // Closes popups from the top down with no outro, so each one is destroyed immediately.
            while (popupStack.Count > 0)
            {
                BasePopup popup = popupStack[popupStack.Count - 1];
                ClosePopup(popup);
                popupStack.Remove(popup);
            }
        }

        public RectTransform FindByPath(string path)
        {
            // path is relative to UIRoot. A missing node makes Transform.Find return null, and the
            // .gameObject access then throws.
            return UIRoot.transform.Find(path).gameObject.GetComponent<RectTransform>();
        }

        public void ShowTipInfo(string info)
        {
            TipInfo tipInfo = CreateUIItem<TipInfo>("baseui.ab", "TipInfo", UIRoot, new Dictionary<string, object>{{"info", info}});
            // The tip rises from y -400 to -300 over one second and is then destroyed.
            tipInfo.transform.localPosition = new Vector3(0, -400, 0);
            tipInfo.transform.DOLocalMoveY(-300, 1).OnComplete(() =>
            {
                GameObject.Destroy(tipInfo.gameObject);
            });
        }
        
        public T CreateUIItem<T>(string assetPath, string prefabName, GameObject parent, Dictionary<string, object> param = null, bool init = true) where T:UIItem
        {
            // A null parent places the item under UIRoot.
            T ui = ObjectPoolManager.GetInst().CreateGameObjectInstance<T>(assetPath, prefabName, parent == null ? UIRoot : parent);
            // With init false, InitComponent and Init are left to the caller, as PushPopup does;
            // localization runs either way.
            if (init)
            {
                ui.InitComponent();
                ui.Init(param);
            }
            LocalizationManager.Localize(ui.gameObject);
            return ui;
        }
    }
}
