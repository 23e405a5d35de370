/*
 * Runs one dialog as a sequence of content lines. Init0 reads the dialog and its lines from config
 * and hooks the typewriter. StartDialog plays the MMF feedback sequence, and ShowTxt writes the
 * current line. The typewriter's onTextShowed then calls ContentFinish, which advances the index
 * and, behind a full-screen mask, either plays the feedbacks again or ends the dialog with
 * AllFinish. Dialogs flagged needWait are bracketed by WaitDialogStart and WaitDialogEnd events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUI;
using Configs;
using Febucci.UI.Core;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Managers
{
    public class Dialog : UIItem
    {
        
        [SerializeField]private TypewriterCore typewriter;
        [SerializeField]private MMF_Player player;
        [SerializeField]private GameObject tipTxt;
        [SerializeField]private Image avatar;
        [SerializeField]private TMP_Text charaName;
        
        private int contentIdx;
        private int guideId;
        private DialogConfig config;
        private List<DialogContentConfig> contentConfig;
        /// <summary>
        /// Returns a pooled dialog to its first line and to anchored position zero before reuse.
        /// </summary>
        public override void ResetStatus()
        {
            contentIdx = 0;
            GetRectTransform().anchoredPosition = Vector2.zero;
        }

        void Start()
        {
            
        }

        public override void Init0(Dictionary<string, object> param)
        {
            // dialogId is required and must parse as an int. guideId is optional, and 0 means
            // there is no guide to finish.
            int dialogId = int.Parse(param["dialogId"]?.ToString()??"");
            guideId = param.ContainsKey("guideId")?int.Parse(param["guideId"]?.ToString()??""):0;
            player.Initialization();
            config = DialogConfig.findById(dialogId);
            contentConfig = DialogContentConfig.findAll(new Dictionary<string, object>
            {
                { "dialogId", dialogId },
            });

            if (config.needWait)
            {
                EventManager.GetInst().DispatchEvent(GameEventType.WaitDialogStart, new Dictionary<string, object>
                {
                    { "dialogId", config.id },
                });
            }

            // A pooled dialog runs Init0 again, so the listener is removed before it is added.
            typewriter?.onTextShowed.RemoveListener(ContentFinish);
            typewriter?.onTextShowed.AddListener(ContentFinish);
        }

        public void ContentFinish()
        {
            tipTxt.SetActive(true);
            contentIdx++;
            if (contentIdx < contentConfig.Count)
            {
                GameManager.GetUIManager().ShowFullMask(PlayEffect);
            }
            else
            {
                GameManager.GetUIManager().ShowFullMask(AllFinish);
            }
        }

        /// <summary>
        /// Destroys the dialog object before dispatching. It reports DIALOG_FINISH, then
        /// WaitDialogEnd when needWait is set, and GUIDE_FINISH only when a guideId was given.
        /// </summary>
        public void AllFinish()
        {
            GameObjectManager.DestroyGameObject(gameObject);
            GameManager.GetUIManager().ResetClick();
            GameManager.GetEventManager().DispatchEvent(GameEventType.DIALOG_FINISH, null);
            if (config.needWait)
            {
                EventManager.GetInst().DispatchEvent(GameEventType.WaitDialogEnd, new Dictionary<string, object>
                {
                    { "dialogId", config.id },
                });
            }

            if (guideId != 0)
            {
                GameManager.GetEventManager().DispatchEvent(GameEventType.GUIDE_FINISH, new Dictionary<string, object>()
                {
                    { "guideId", guideId }
                });
            }
        }

        public void StartDialog()
        {
            PlayEffect();
        }

        public void PlayEffect()
        {
            player.PlayFeedbacks();
        }

        public void ShowTxt()
        {
            // Reads the line at contentIdx, so it must run before ContentFinish advances the
            // index. The hint text stays hidden while the line types out.
            avatar.sprite = GameObjectManager.LoadSprite("avatar.ab", contentConfig[contentIdx].charaImg);
            charaName.text = LocalizationManager.GetString(contentConfig[contentIdx].charaName);
            tipTxt.SetActive(false);
            var text = LocalizationManager.GetString(contentConfig[contentIdx].content);
            typewriter.ShowText(text);
        }
        

        public void OnMMFeedbacksEvent(MMFeedbacks source, MMFeedbacksEvent.EventTypes type)
        {
            if (type == MMFeedbacksEvent.EventTypes.Complete)
            {
                Debug.Log($"The feedback {source.name} just completed.");
            }
        }

        /// <summary>
        /// The global feedback listener is tied to enabled state, so a disabled dialog stops
        /// logging completions.
        /// </summary>
        private void OnEnable()
        {
            MMFeedbacksEvent.Register(OnMMFeedbacksEvent);
        }

        private void OnDisable()
        {
            MMFeedbacksEvent.Unregister(OnMMFeedbacksEvent);
        }
    }
}
