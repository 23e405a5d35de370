/*
 * Refreshes the food and element counts shown for a player. For each id it gets the count text,
 * from the local ResItems or from the other player's info item. If the shown text differs from the
 * new number, the text pulses to 1.5 times its size and back over 0.4 s, and the new number is
 * swapped in at the peak. Either dictionary may be null and is then skipped. If any text pulsed,
 * the animation ends after 0.4 s; otherwise it ends at once.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using TMPro;

namespace Splendor
{
    public class ResChangeAni : UIAnimation
    {
        private int _playerId;
        private bool _isSelf;
        private Dictionary<int, int> _eleNums;
        private Dictionary<int, int> _foodNums;
        

        public ResChangeAni(SplendorGameUI ui, int playerId, bool isSelf, Dictionary<int, int> eleNums, Dictionary<int, int> foodNums
            ) : base(ui)
        {
            _playerId = playerId;
            _isSelf = isSelf;
            _eleNums = eleNums;
            _foodNums = foodNums;
        }

        public override void PlayAni0()
        {
            var needScaleAni = false;
            if (_foodNums != null)
            {
                foreach(var foodEleId in _foodNums.Keys)
                {
                    var txt = GetFoodTxt(foodEleId, _foodNums[foodEleId]);
                    // The check compares text: if "2" is shown and the new count is 3, the text
                    // pulses; an equal count is left alone.
                    if (!txt.text.Equals(_foodNums[foodEleId].ToString()))
                    {
                        Sequence seq = DOTween.Sequence();
                        seq.Append(txt.transform.DOScale(new UnityEngine.Vector3(1.5f, 1.5f, 1), 0.2f).OnComplete(() =>
                        {
                            // This is set in the grow step's OnComplete, so the number changes
                            // while the text is at its largest.
                            txt.text = _foodNums[foodEleId].ToString();
                        }));
                        seq.Append(txt.transform.DOScale(new UnityEngine.Vector3(1, 1, 1), 0.2f));
                        seq.Play();
                        needScaleAni = true;
                    }
                }
            }

            if (_eleNums != null)
            {
                foreach (var elementId in _eleNums.Keys)
                {
                    var txt = GetElementTxt(elementId, _eleNums[elementId]);
                    if (!txt.text.Equals(_eleNums[elementId].ToString()))
                    {
                        Sequence seq = DOTween.Sequence();
                        seq.Append(txt.transform.DOScale(new UnityEngine.Vector3(1.5f, 1.5f, 1), 0.2f).OnComplete(() =>
                        {
                            txt.text = _eleNums[elementId].ToString();
                        }));
                        seq.Append(txt.transform.DOScale(new UnityEngine.Vector3(1, 1, 1), 0.2f));
                        seq.Play();
                        needScaleAni = true;
                    }
                }

                // Runs only for the local player, and only when element counts were given.
                if (_isSelf)
                {
                    var ui = (SplendorGameUI)Ui;
                    ui.ChangeElementNumTxt();
                }
            }

            if (needScaleAni)
            {
                Ui.WaitSubAniFinish(0.4f, this);
            }
            else
            {
                AniFinish();
            }
        }

        TMP_Text GetElementTxt(int elementId, int elementNum)
        {
            // For the local player the new count is also written to the ResItem before its text is
            // returned; the other branch only reads the text.
            if (_isSelf)
            {
                var ui = (SplendorGameUI)Ui;
                ui.ResItems[elementId].ElementNum = elementNum;
                return ui.ResItems[elementId].GetElementNumTxt();
            }
            return ((SplendorGameUI)Ui).GetPlayerArea().GetPlayerInfoItem(_playerId).GetElementResItem(elementId)
                .GetElementNumTxt();
        }
        
        TMP_Text GetFoodTxt(int elementId, int foodNum)
        {
            if (_isSelf)
            {
                var ui = (SplendorGameUI)Ui;
                ui.ResItems[elementId].SetFoodNum(foodNum, false);
                return ui.ResItems[elementId].GetFoodNumTxt();
            }
            return ((SplendorGameUI)Ui).GetPlayerArea().GetPlayerInfoItem(_playerId).GetElementResItem(elementId)
                .GetFoodNumTxt();
        }
    }
}
