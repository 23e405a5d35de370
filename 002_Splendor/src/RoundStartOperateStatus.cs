/*
 * First UI state of a player's turn: elements and food cards become clickable, cancel is off, and
 * PlayerStartOperate is dispatched. AddOperate moves to SelectOneElementStatus after an element
 * pick (operateType 1) or to SelectFoodStatus after a food card pick (operateType 2); other values
 * are ignored.
 */
using DG.Tweening;
using Managers;
using System.Collections.Generic;

namespace Splendor
{
    public class RoundStartOperateStatus : UiOperateStatus
    {
        private bool _firstOperate;

        public RoundStartOperateStatus(bool firstOperate)
        {
            _firstOperate = firstOperate;
        }

        public override void Enter0(SplendorGameUI ui)
        {
            // The start-of-turn tip is shown only when the constructor was given true.
            if (_firstOperate)
            {
                ui.ChangeShowStartOperateTip(true);
            }
            AddClickToElements(ui);
            AddClickToFoods(ui);
            ui.SetCanCancel(false);
            EventManager.GetInst().DispatchEvent(GameEventType.PlayerStartOperate, null);
        }

        public override void Exit0(SplendorGameUI ui)
        {
            ui.operatingBg.DOKill();
            ui.ChangeShowStartOperateTip(false);
        }

        public override void AddOperate(SplendorGameUI ui, Dictionary<string, object> param)
        {
            int operateType = (int) param["operateType"];
            if (operateType == 1)
            {
                // SelectOneElementStatus reads entry 0 of UIPayload["FoodElements"], so that list
                // must already hold the picked element.
                ui.ChangeOperateStatus(new SelectOneElementStatus());
                return;
            }
            if (operateType == 2)
            {
                var foodCard = (FoodCard) param["foodCard"];
                var canStore = (bool) param["canStore"];
                var canBuy = (bool) param["canBuy"];
                // Stored before the switch, because the next state's AddClickToFoods reads it to
                // leave this card out.
                ui.UIPayload["FoodCard"] = foodCard;
                ui.ChangeOperateStatus(new SelectFoodStatus(canStore, canBuy));
            }
        }
    }
}
