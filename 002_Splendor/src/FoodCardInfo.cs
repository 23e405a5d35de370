/*
 * Represents one food card on the client and converts to and from the Nice.Proto message with the
 * same five fields. It also computes the card's remaining element cost from its FoodConfig entry,
 * looked up by CardId. GamePlayerInfo.CanBuy and the robot's scoring call RequireElements and pass
 * in the player's bought-card counts as a discount.
 */
using System;
using System.Collections.Generic;
using Configs;
using Nice.Proto;
using UnityEngine;

namespace Splendor
{
    public class FoodCardInfo
    {
        public FoodCardInfo()
        {
        }
        
        
        public int Id { get; set; }
        public int Lv { get; set; }

        public int Idx { get; set; }

        public int CardId { get; set; }

        public int Status { get; set; } = 0;


        public Nice.Proto.FoodCardInfo BuildProto()
        {
            Nice.Proto.FoodCardInfo proto = new Nice.Proto.FoodCardInfo()
            {
                Id = Id,
                Lv = Lv,
                Idx = Idx,
                CardId = CardId,
                Status = Status
            };
            return proto;
        }
        

        public static FoodCardInfo ParseProto(Nice.Proto.FoodCardInfo proto) {
            FoodCardInfo info = new FoodCardInfo()
            {
                Id = proto.Id,
                Lv = proto.Lv,
                Idx = proto.Idx,
                CardId = proto.CardId,
                Status = proto.Status
            };
            return info;
        }

        public void SetIdx(int idx) {
            Idx = idx;
        }
        

        //获取配置数据
        public FoodConfig GetConfig()
        {
            return FoodConfig.findById(CardId);
        }

        //卡牌给定元素消费
        public Dictionary<int, int> RequireElements(Dictionary<int, int> foodNum = null)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            // requireFoodElements is read as ';'-separated pairs of 'type,count'; a malformed pair
            // makes int.Parse or the array index throw.
            string[] foodElements = GetConfig().requireFoodElements.Split(";", StringSplitOptions.None);
            foreach (var eleInfo in foodElements)
            {
                string[] eleArray = eleInfo.Split(",", StringSplitOptions.None);
                int eleType = int.Parse(eleArray[0]);
                int eleNum =  int.Parse(eleArray[1]);
                
                // foodNum's count for the same type is subtracted, and the result is clamped at
                // zero: "1,3;2,2" with foodNum {1:1} gives {1:2, 2:2}, and with {1:5} gives {1:0,
                // 2:2}.
                eleNum -= foodNum != null && foodNum.ContainsKey(eleType) ? foodNum[eleType] : 0;
                eleNum = Mathf.Max(eleNum, 0);
                result[eleType] = eleNum;
            }
            return result;
        }
    }
}
