/*
 * Holds the tunable weights for robot card evaluation, with defaults, and can produce a slightly
 * varied copy. Child varies the four float weights by up to ten percent each way and the two int
 * settings by one.
 */
using UnityEngine;

namespace Splendor
{
    //机器人权重信息
    public class RobotSettingConfig
    {
        public float ScoreWeight { get; set; } = 150;//卡牌分数权重

        public float CostWeight { get; set; } = 100;//卡牌费用权重

        public float CardElementWeight { get; set; } = 100;//卡牌元素获取权重

        public float ClosestElementWeight { get; set; } = 70;//卡牌最近元素权重

        public float ElementWeight { get; set; } = 30;

        public float StoreWeight { get; set; } = 0.6f;

        public int StoreReqWeight { get; set; } = 2;//可预订卡牌足够满足比例

        public int MaxReqNum { get; set; } = 20;//卡牌或总元素可足够满足比例

        public bool IsRandom { get; set; } = false;

        /// <summary>
        /// Logs six of the nine settings; CardElementWeight appears under the label
        /// ReqElementWeight.
        /// </summary>
        public void PrintConfig()
        {
            Debug.Log(
                $"ScoreWeight {ScoreWeight} " +
                $"CostWeight {CostWeight} ReqElementWeight {CardElementWeight} StoreWeight {StoreWeight} " +
                $"StoreReqWeight {StoreReqWeight} MaxReqNum {MaxReqNum}" +
                "");
        }

        /// <summary>
        /// The copy starts from a fresh instance, so ClosestElementWeight, ElementWeight and
        /// IsRandom take their defaults instead of this object's values.
        /// </summary>
        public RobotSettingConfig Child() {
            RobotSettingConfig result = new RobotSettingConfig();
            float scoreWeight = ScoreWeight / 10;
            // Unity's float Random.Range includes both bounds, so a ScoreWeight of 150 yields a
            // value from 135 to 165.
            result.ScoreWeight = ScoreWeight + Random.Range(-scoreWeight, scoreWeight);

            float costWeight = CostWeight / 10;
            result.CostWeight = CostWeight + Random.Range(-costWeight, costWeight);

            float reqWeight = CardElementWeight / 10;
            result.CardElementWeight = CardElementWeight + Random.Range(-reqWeight, reqWeight);

            float storeWeight = StoreWeight / 10;
            result.StoreWeight = StoreWeight + Random.Range(-storeWeight, storeWeight);

            // Unity's int Random.Range excludes the top bound, so the result is n-1, n or n+1.
            result.StoreReqWeight = Random.Range(StoreReqWeight - 1, StoreReqWeight + 2);
            result.MaxReqNum = Random.Range(MaxReqNum - 1, MaxReqNum + 2);
            return result;
        }

        /// <summary>
        /// Overwrites the same six settings that Child varies and leaves the other three untouched.
        /// </summary>
        public void SetWeight(float scoreWeight, float costWeight, float reqElementWeight, float storeWeight,
            int storeReqWeight, int maxReqNum)
        {
            ScoreWeight = scoreWeight;
            CostWeight = costWeight;
            CardElementWeight = reqElementWeight;
            StoreWeight = storeWeight;
            StoreReqWeight = storeReqWeight;
            MaxReqNum = maxReqNum;
        }

    }
}
