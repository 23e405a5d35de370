/*
 * Test helper that creates one FoodElement item under content for each food element config,
 * passing the config id as foodElementId.
 */
using System.Collections.Generic;
using Managers;
using UnityEngine;

namespace Splendor
{
    public class FoodElementTest : MonoBehaviour
    {
        [SerializeField] private GameObject content;
        
        public void LoadAllFood()
        {
            var list = Configs.FoodElementConfig.findAll(new Dictionary<string, object>());
            foreach (var config in list)
            {
                LoadFood(config.id);
            }
        }

        /// <summary>
        /// Each call adds another item and none are removed, so calling LoadAllFood twice shows
        /// every element twice.
        /// </summary>
        public void LoadFood(int foodElementId)
        {
            UIManager.GetInst().CreateUIItem<FoodElement>("splendor.ab", "FoodElement", content, new Dictionary<string, object>()
            {
                {"foodElementId", foodElementId},
            });
        }
    }
}
