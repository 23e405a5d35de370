/*
 * Base for cards on the board, with defaults that subclasses override: FoodCard type, no food
 * card, level and index 0, no-op cancel and store, and normal size 1. PlayIntro plays the intro
 * feedbacks, which subclasses initialise in Init0.
 */
using BaseUI;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Splendor
{
    public class BoardCard : UIItem
    {
        [SerializeField] protected MMF_Player introPlayer;

        public virtual int CardType()
        {
            return (int)BoardCardType.FoodCard;
        }

        public virtual FoodCard GetFoodCard()
        {
            return null;
        }

        public void PlayIntro()
        {
            introPlayer.PlayFeedbacks();
        }

        public virtual void CancelOperate()
        {
        }

        public virtual void ToStore(int storeIdx)
        {
        }

        protected virtual float NormalSize()
        {
            return 1f;
        }

        public virtual int GetLv()
        {
            return 0;
        }

        public virtual int GetIdx()
        {
            return 0;
        }
    }
}
