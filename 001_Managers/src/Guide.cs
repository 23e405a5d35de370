/*
 * Shows a pointer over one UI button and waits for the player to click it. On setup it finds the
 * target by path, gives it a CanvasGroup, moves over it, plays the hand feedback, blocks clicks
 * and listens on the target's button. That click removes the CanvasGroup, restores clicks,
 * dispatches GuideFinish with the guide id, unhooks the listener and destroys the guide.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using DG.Tweening;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;

namespace Managers
{
    public class Guide:UIItem
    {
        [SerializeField] private MMF_Player handEff;
        private RectTransform target;
        private int guideId;
        public override void Init0(Dictionary<string, object> param)
        {
            // Params must hold "pointPath" as a string and "guideId" as an int, or the lookup or
            // the cast throws.
            string targetPath=(string) param["pointPath"];
            guideId = (int) param["guideId"];
            name = "Guide_" + guideId;
            target = GameManager.GetUIManager().FindByPath(targetPath);
            target.gameObject.AddComponent<CanvasGroup>();
            // The added CanvasGroup ignores parent groups, so CanvasGroup settings above the
            // target no longer apply to it while the guide is shown.
            target.gameObject.GetComponent<CanvasGroup>().ignoreParentGroups = true;
            rectTransform.position = target.position;
            if (param.ContainsKey("offset"))
            {
                string[] offset = ((string)param["offset"]).Split('|');
                // The offset "x|y" is parsed as integers and added after snapping to the target;
                // "10|-20" moves the guide 10 right and 20 down.
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + int.Parse(offset[0]),rectTransform.anchoredPosition.y + int.Parse(offset[1]));
            }
            handEff.Initialization();
            handEff.PlayFeedbacks();
            GameManager.GetUIManager().BlockClick();
            target.GetComponentInChildren<Button>().onClick.AddListener(GuideClick);
            
        }

        public void GuideClick()
        {
            Debug.Log("GuideClick()...");
            Destroy(target.gameObject.GetComponent<CanvasGroup>());
            GameManager.GetUIManager().ResetClick();
            GameManager.GetEventManager().DispatchEvent(EventType.GuideFinish, new Dictionary<string, object>{{"guideId",guideId}});
            target.GetComponentInChildren<Button>(true).onClick.RemoveListener(GuideClick);
            Debug.Log("destroy guide()...");
            GameObjectManager.DestroyGameObject(gameObject);
        }
    }
}
