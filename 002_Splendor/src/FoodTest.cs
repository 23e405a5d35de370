/*
 * Test helper that creates one FoodCard under content for each food config, passing a FoodCardInfo
 * that carries the config id as its card id.
 */
using System.Collections.Generic;
using Managers;
using UnityEngine;

namespace Splendor
{
    public class FoodTest : MonoBehaviour
    {
        [SerializeField] private GameObject content;

        public void LoadAllFoods()
        {
            var list = Configs.FoodConfig.findAll(new Dictionary<string, object>());
            foreach (var config in list)
            {
                LoadFood(config.id);
            }
        }

        public void LoadFood(int foodId)
        {
            UIManager.GetInst().CreateUIItem<FoodCard>("splendor.ab", "FoodCard", content, new Dictionary<string, object>()
            {
                {"foodCardInfo", new FoodCardInfo {CardId = foodId}},
            });
        }
    }
}
