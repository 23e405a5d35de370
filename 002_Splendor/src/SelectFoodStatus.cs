/*
 * UI state while a food card is selected: the store and buy buttons show according to the
 * constructor's flags, elements and other cards are made clickable, confirm is off and cancel on,
 * and exit hides the buttons.
 */
using UnityEngine;

namespace Splendor
{
    public class SelectFoodStatus : UiOperateStatus
    {
        public SelectFoodStatus(bool canStore, bool canBuy)
        {
            CanStore = canStore;
            CanBuy = canBuy;
        }

        public bool CanStore { get; set; }
        public bool CanBuy { get; set; }

        public override void Enter0(SplendorGameUI ui)
        {
            ui.ShowFoodOperBtn(CanStore, CanBuy);
            AddClickToElements(ui);
            AddClickToFoods(ui);
            ui.SetCanConfirm(false);
            ui.SetCanCancel(true);
        }

        public override void Exit0(SplendorGameUI ui)
        {
            ui.HideFoodOperBtn();
        }
    }
}
