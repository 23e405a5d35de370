/*
 * Loads the game's config tables one at a time in two phases. Each phase fills the shared configs
 * list and calls its own finish method once by hand. Every call to that method pops the last entry
 * and starts its LoadData. When the list is empty, the call dispatches the phase's event,
 * ManagerPerLoadFinish or ManagerLoadFinish. The chain only advances when the finish method is
 * called again, and that method is the callback each config receives in its constructor.
 */
using Configs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Managers.EventManager;

namespace Managers
{
    public class ConfigManager : IManager
    {
        /// <summary>
        /// Matches the 19 entries of ConfigNames and the 2 + 17 configs created across LoadPreData
        /// and LoadData.
        /// </summary>
        public const int CONFIG_COUNT = 19;
        private List<AbstractConfig> configs = new List<AbstractConfig>();

        private int _finishCount;

        public static List<string> ConfigNames = new List<string>()
        {
            "AvatarConfig.json",
            "ChapterConfig.json",
            "DialogConfig.json",
            "DialogContentConfig.json",
            "FoodConfig.json",
            "FoodElementConfig.json",
            "GameParamConfig.json",
            "GuideConfig.json",
            "GuideEffectConfig.json",
            "GuideRobotOperateConfig.json",
            "LangConfig.json",
            "LocalizationTermConfig.json",
            "LocalizationTypeConfig.json",
            "NobleConfig.json",
            "PlayerLvConfig.json",
            "RobotConfig.json",
            "SceneInfoConfig.json",
            "StageConfig.json",
            "StageFoodSeqConfig.json"
        };


        /// <summary>
        /// Neither coroutine reports its finish itself. Completion is signalled by the events
        /// dispatched when each chain empties.
        /// </summary>
        public override IEnumerator PreInitialize0()
        {
            yield return 0;
            LoadPreData();
        }

        public override IEnumerator Initialize0()
        {
            yield return 0;
            LoadData();
        }


        /// <summary>
        /// Pre phase with the two localization tables. Since the list is popped from its end,
        /// LocalizationTypeConfig loads first, then LocalizationTermConfig.
        /// </summary>
        public void LoadPreData()
        {
            LocalizationTermConfig localizationTermConfig = new LocalizationTermConfig(PreConfigLoadFinish);
            configs.Add(localizationTermConfig);

            LocalizationTypeConfig localizationTypeConfig = new LocalizationTypeConfig(PreConfigLoadFinish);
            configs.Add(localizationTypeConfig);

            

            // Kicks off the chain, which loads the last added config first.
            PreConfigLoadFinish();

        }

        /// <summary>
        /// Both phases share the configs list. LoadData must not run until the pre phase has
        /// drained it, or the two chains would pop each other's entries and fire the wrong events.
        /// </summary>
        public void LoadData()
        {
            AvatarConfig avatarConfig = new AvatarConfig(ConfigLoadFinish);
            configs.Add(avatarConfig);


            ChapterConfig chapterConfig = new ChapterConfig(ConfigLoadFinish);
            configs.Add(chapterConfig);


            DialogConfig dialogConfig = new DialogConfig(ConfigLoadFinish);
            configs.Add(dialogConfig);


            DialogContentConfig dialogContentConfig = new DialogContentConfig(ConfigLoadFinish);
            configs.Add(dialogContentConfig);


            FoodConfig foodConfig = new FoodConfig(ConfigLoadFinish);
            configs.Add(foodConfig);


            FoodElementConfig foodElementConfig = new FoodElementConfig(ConfigLoadFinish);
            configs.Add(foodElementConfig);


            GameParamConfig gameParamConfig = new GameParamConfig(ConfigLoadFinish);
            configs.Add(gameParamConfig);

            GuideConfig guideConfig = new GuideConfig(ConfigLoadFinish);
            configs.Add(guideConfig);

         

            GuideEffectConfig guideEffectConfig = new GuideEffectConfig(ConfigLoadFinish);
            configs.Add(guideEffectConfig);

           

            GuideRobotOperateConfig guideRobotOperateConfig = new GuideRobotOperateConfig(ConfigLoadFinish);
            configs.Add(guideRobotOperateConfig);


            LangConfig langConfig = new LangConfig(ConfigLoadFinish);
            configs.Add(langConfig);

            


            NobleConfig nobleConfig = new NobleConfig(ConfigLoadFinish);
            configs.Add(nobleConfig);

            PlayerLvConfig playerLvConfig = new PlayerLvConfig(ConfigLoadFinish);
            configs.Add(playerLvConfig);


            RobotConfig robotConfig = new RobotConfig(ConfigLoadFinish);
            configs.Add(robotConfig);

            SceneInfoConfig sceneInfoConfig = new SceneInfoConfig(ConfigLoadFinish);
            configs.Add(sceneInfoConfig);

            StageConfig stageConfig = new StageConfig(ConfigLoadFinish);
            configs.Add(stageConfig);

            StageFoodSeqConfig stageFoodSeqConfig = new StageFoodSeqConfig(ConfigLoadFinish);
            configs.Add(stageFoodSeqConfig);


            // Loading runs in reverse of the order added: StageFoodSeqConfig first and
            // AvatarConfig last, each starting only when the finish method is called again.
            ConfigLoadFinish();
        }

        /// <summary>
        /// Worked case: with 17 queued, 17 calls each pop and start one config, and the 18th finds
        /// the list empty and dispatches ManagerLoadFinish. That makes 18 calls in total, counting
        /// the manual first one.
        /// </summary>
        public void ConfigLoadFinish()
        {
            if (configs.Count == 0)
            {
                GameManager.GetEventManager().DispatchEvent(GameEventType.ManagerLoadFinish, null);
                return;
            }

            AbstractConfig config = configs[configs.Count - 1];
            configs.RemoveAt(configs.Count - 1);
            config.LoadData(this);
        }

        /// <summary>
        /// Same chain as ConfigLoadFinish, but it ends with ManagerPerLoadFinish. With 2 queued,
        /// the third call dispatches it.
        /// </summary>
        public void PreConfigLoadFinish()
        {
            if (configs.Count == 0)
            {
                GameManager.GetEventManager().DispatchEvent(GameEventType.ManagerPerLoadFinish, null);
                return;
            }

            AbstractConfig config = configs[configs.Count - 1];
            configs.RemoveAt(configs.Count - 1);
            config.LoadData(this);
        }



    }
}
