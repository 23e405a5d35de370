/*
 * Keeps the player's stored food cards in fixed slots that match cardPosList one to one, with null
 * for an empty slot. Init0 must run first to create one empty slot per position. TransByIdx fills
 * a slot and returns the transform to place the card at, RemoveFood empties it, and StoreCount
 * counts filled slots.
 */
using System.Collections.Generic;
using UnityEngine;
using BaseUI;
using Nice.Proto;
using UnityEngine.UI;
using Google.Protobuf.Collections;

namespace Splendor
{
    public class StoreArea : UIItem
    {
        [SerializeField] private List<Transform> cardPosList;

        private List<FoodCard> storeCards = new List<FoodCard>();

        public override void Init0(Dictionary<string, object> param)
        {
            for (int i = 0; i < cardPosList.Count; ++i)
            {
                // Three positions give [null, null, null]; TransByIdx(1, card) then makes
                // StoreCount return 1.
                storeCards.Add(null);
            }
        }

        public int StoreCount()
        {
            int num = 0;
            for (int i = 0; i < storeCards.Count; ++i)
            {
                if (storeCards[i] != null)
                {
                    num++;
                }
            }
            return num;
        }

        public FoodCard GetCard(int idx)
        {
            return storeCards[idx];
        }

        public void ChangeCardClick(bool canClick, SplendorGameUI ui)
        {
            foreach (var card in storeCards)
            {
                card?.ChangeCanClick(canClick, ui.CanBuy(card));
            }
        }

        public Transform TransByIdx(int idx, FoodCard foodCard)
        {
            storeCards[idx] = foodCard;
            return cardPosList[idx];
        }

        public void RemoveFood(int idx)
        {
            storeCards[idx] = null;
        }
    }
}
