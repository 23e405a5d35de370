/*
 * Candidate move built by Robot: OperateType 1 buys, 2 reserves, 3 takes elements; Lv, Idx and
 * FoodStatus locate a card, and Score ranks the candidates.
 */
using System.Collections.Generic;
using global::Configs;
using UnityEngine;
namespace Splendor
{
    public class RobotOperate
    {
        public List<int> FoodElementIds { get; set; } = new List<int>();
        public int OperateType { get; set; }

        public int Lv { get; set; }
        
        public int Idx { get; set; }
        
        public int FoodStatus { get; set; }
        
        public int NobleIdx { get; set; }
        public float Score { get; set; }
        
        public int FoodCardId { get; set; }
    }
   
}
