/*
 * A noble tile. Init0 shows one requirement icon and one count item for each food element the
 * noble's config requires. When enabled, a click dispatches CliClickNoble with the noble's index.
 * PlayCanPickAni makes the tile pulse and clickable until StopAni resets it.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.UI;
using Util;
using Button = UnityEngine.UI.Button;

namespace Splendor
{
    public class NobleItem : UIItem
    {
        [SerializeField] private GameObject content;

        [SerializeField] private List<Image> reqPos;
        private bool CanClick { get; set; }

        private int NobleId;
        private int NobleIdx;

        /// <summary>
        /// Clears the requirement rows, icons and click listener so a reused noble does not keep
        /// the last noble's.
        /// </summary>
        public override void ResetStatus()
        {
            while (content.transform.childCount > 0)
            {
                GameObjectManager.DestroyGameObject(content.transform.GetChild(0).gameObject);
            }

            foreach (var img in reqPos)
            {
                img.gameObject.SetActive(false);
            }

            GetComponent<Button>().onClick.RemoveAllListeners();
        }

        public override void Init0(Dictionary<string, object> param)
        {
            this.NobleId = (int)param["nobleId"];
            this.NobleIdx = (int)param["nobleIdx"];

            var nobleConfig = Configs.NobleConfig.findById(NobleId);

            // The parsed map's keys are element ids and its values are the counts, which are read
            // back through ToString and int.Parse.
            Dictionary<string, object> reqFoods = GameUtil.StringToMap(nobleConfig.reqFoods);
            int i = 0;
            foreach (var key in reqFoods.Keys)
            {
                Configs.FoodElementConfig foodElementConfig = Configs.FoodElementConfig.findById(int.Parse(key));
                // The i-th requirement uses reqPos[i], so a noble needing more elements than there
                // are reqPos images would index past the list.
                reqPos[i].gameObject.SetActive(true);
                reqPos[i].sprite = GameObjectManager.LoadSprite("splendor.ab", foodElementConfig.img);
                UIManager.GetInst().CreateUIItem<NobleReqItem>("splendor.ab", "NobleReqItem", content, new (){
                    {"foodElementId", int.Parse(key)},
                    {"num", int.Parse(reqFoods[key].ToString())}
                }, true);
                i++;
            }

            // A new listener is added on every Init0; ResetStatus removes them all, so earlier
            // listeners do not pile up.
            GetComponent<Button>().onClick.AddListener(() =>
            {
                if (CanClick)
                {
                    EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliClickNoble, new (){
                        {"nobleIdx", NobleIdx}
                    });
                }
            });
        }

        public void ChangeCanClick(bool canClick)
        {
            CanClick = canClick;
        }

        /// <summary>
        /// This sets the tile clickable and then scales it between 1.1 and 1 every second. Each
        /// tween's completion starts the next with the flag reversed, so the pulse runs until
        /// StopAni kills it.
        /// </summary>
        public void PlayCanPickAni(bool bigger)
        {
            CanClick = true;
            transform.DOScale(bigger ? new Vector3(1.1f, 1.1f, 1f) :
                Vector3.one, 1f).OnComplete(() =>
            {
                PlayCanPickAni(!bigger);
            });
        }

        /// <summary>
        /// This kills the pulse, restores normal scale and turns clicking off again.
        /// </summary>
        public void StopAni()
        {
            transform.DOKill();
            transform.localScale = Vector3.one;
            CanClick = false;
        }
    }
}
