/*
 * Base for the game UI's operation states, each receiving the SplendorGameUI it acts on. Enter
 * logs and calls the subclass's Enter0. Exit first turns off clicks on the recorded elements and
 * foods, the blind store cards 1 to 3 and the stored cards, then calls Exit0. Subclasses use
 * AddClickToElements and AddClickToFoods to enable and record targets and AddOperate to pick the
 * next state, and the shared ConfirmOperate and CancelOperate end or undo a turn through
 * UIPayload.
 */
using Configs;
using Managers;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Splendor
{
    public class UiOperateStatus
    {
        /// <summary>
        /// Every element or food card a state makes clickable is added here so Exit can turn it off
        /// again.
        /// </summary>
        protected List<FoodElement> operatedEle = new List<FoodElement>();
        protected List<FoodCard> operatedFood = new List<FoodCard>();

        public void Enter(SplendorGameUI ui)
        {
            LogUtil.Log("enter status " + GetType(), "OperateStatus");
            Enter0(ui);
        }

        public virtual void Enter0(SplendorGameUI ui)
        {

        }

        public void Exit(SplendorGameUI ui)
        {
            Debug.Log("exit status " + GetType() + " ");
            foreach (var ele in operatedEle)
            {
                ele.ChangeCanClick(false);
            }
            foreach (var food in operatedFood)
            {
                food.ChangeCanClick(false);
            }
            for (int i = 1; i <= 3; ++i)
            {
                // Blind store cards are numbered from 1, as in AddClickToFoods.
                var card = ui.GetBlindStoreCard(i);
                card.ChangeCanClick(false);
            }
            operatedFood.Clear();
            ui.GetStoreArea().ChangeCardClick(false, ui);
            Exit0(ui);
        }

        public virtual void Exit0(SplendorGameUI ui)
        {

        }

        protected void AddClickToElements(SplendorGameUI ui)
        {
            foreach (FoodElementStack stack in ui.FoodElementStacks.Values)
            {
                // Only the top of each stack is offered; empty stacks yield null and are skipped.
                FoodElement element = stack.Peek();
                if (element != null)
                {
                    operatedEle.Add(element);
                    element.ChangeCanClick(true);
                }
            }
        }

        protected void AddClickToFoods(SplendorGameUI ui)
        {
            var curFood = (BoardCard)ui.UIPayload["FoodCard"];
            foreach (var foods in ui.FoodAreaDictionary.Values)
            {
                foreach (FoodCard food in foods)
                {
                    // The card already selected in UIPayload stays out, along with empty board
                    // slots.
                    if (food == null || curFood == food)
                    {
                        continue;
                    }
                    operatedFood.Add(food);
                    food.ChangeCanClick(true, ui.CanBuy(food));
                }
            }
            // Blind cards are offered only while fewer than three cards are stored: with three
            // stored they stay unclickable.
            if (ui.GetStoreArea().StoreCount() < 3)
            {
                for (int i = 1; i <= 3; ++i)
                {
                    var card = ui.GetBlindStoreCard(i);
                    card.ChangeCanClick(true);
                }
            }
            ui.GetStoreArea().ChangeCardClick(true, ui);
        }

        public void ConfirmOperate(SplendorGameUI ui)
        {
            ui.SetCanConfirm(false);
            ui.SetCanCancel(false);
            // 0 marks that no operation is in progress; CancelOperate ends by setting the same
            // value.
            ui.UIPayload["OperateType"] = 0;
        }

        public virtual void CancelOperate(SplendorGameUI ui, UiOperateStatus nextStatus = null)
        {
            // Every picked element goes back to its stack, and the list is emptied before the
            // selected card is undone.
            var elements = (List<FoodElement>)ui.UIPayload["FoodElements"];

            foreach (var element in elements)
            {
                ui.ElementReturnToStack(element);
            }

            elements.Clear();
            ui.SetCanConfirm(false);
            if (ui.UIPayload.ContainsKey("OperateType") && ui.UIPayload["FoodCard"] != null)
            {
                var foodCard = (BoardCard)ui.UIPayload["FoodCard"];
                // A FoodCard still marked Selected is undone by the card itself; one already moved
                // goes back to the store if its food is in hand, and to the board otherwise. Any
                // other BoardCard is returned through the operate area and its GameObject
                // destroyed.
                if (foodCard is FoodCard)
                {
                    var checkFoodCard = (FoodCard)foodCard;
                    if (checkFoodCard.FoodCardStatus == FoodCardStatus.Selected)
                    {
                        checkFoodCard.CancelOperate();
                    } else
                    {
                        if (checkFoodCard.Food.Status == FoodStatus.InHand)
                        {
                            ui.CurrentFoodBackToStore();
                        } else
                        {
                            ui.CurrentFoodBackToBoard();
                        }                        
                    }                   
                } else
                {
                    ui.GetOperateArea().ElementReturn(foodCard);
                    GameObjectManager.DestroyGameObject(foodCard.gameObject); 
                }
                ui.UIPayload["FoodCard"] = null;
            }

            if (nextStatus != null)
            {
                ui.ChangeOperateStatus(nextStatus);
            }

            ui.UIPayload["OperateType"] = 0;
        }

        public virtual void AddOperate(SplendorGameUI ui, Dictionary<string, object> param)
        {

        }
    }
}
