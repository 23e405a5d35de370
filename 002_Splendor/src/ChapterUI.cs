/*
 * Drives a two-level chooser: a list of chapters and, for the chosen chapter, a list of stages
 * that start a game. Init0 builds one ChapterItem button per chapter config once. ShowChapterStage
 * rebuilds the stage buttons each time a chapter is picked and swaps the chapter list for the
 * stage area, and the back button swaps them again. A stage button loads GameScene as a local
 * robot game with robots 1, 2 and 3.
 */
using System.Collections.Generic;
using UnityEngine;
using Managers;
using BaseUI;
using Configs;
using Util;
using UnityEngine.UI;

namespace Splendor
{
    public class ChapterUI : AbstractUI
    {
        [SerializeField] private GameObject chapterContent;
        [SerializeField] private GameObject stageContent;
        [SerializeField] private GameObject stageArea;
        [SerializeField] private BaseBtn stageBackBtn;

        public override void Init0(Dictionary<string, object> param)
        {
            InitChapter();
            ShowChapter();
            stageBackBtn.AddClickListener(() => {
                ShowChapter();
            });
        }

        public void ShowChapter()
        {
            chapterContent.SetActive(true);
            stageArea.SetActive(false);
        }

        private void InitChapter()
        {
            var chapters = ChapterConfig.findAll(new Dictionary<string, object>());
            foreach (var chapter in chapters)
            {
                var btn = UIManager.GetInst().CreateUIItem<BaseBtn>("splendor.ab", "ChapterItem", chapterContent);
                btn.ChangeTxt(chapter.name);
                // The foreach variable is fresh on each pass, so every button keeps the id of its
                // own chapter.
                btn.AddClickListener(() => {
                    ShowChapterStage(chapter.id);
                });
            }
        }

        public void ShowChapterStage(int chapterId)
        {          
            // Stage buttons from the chapter shown before are cleared, so switching chapters does
            // not mix two lists.
            foreach(Transform child in stageContent.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
            var param = new Dictionary<string, object>();
            param.Add("chapterId", chapterId);
            var configs = StageConfig.findAll(param);
            foreach(var stageConfig in configs)
            {
                var btn = UIManager.GetInst().CreateUIItem<BaseBtn>("splendor.ab", "StageItem", stageContent);
                btn.ChangeTxt(stageConfig.name);
                btn.AddClickListener(() => {
                    LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object> { { "stageId", stageConfig.id }, { "gameType", GameType.LocalRobot }, { "gameRobotIds", new List<int> { 1, 2, 3 } } });
                });
            }
            chapterContent.SetActive(false);
            stageArea.SetActive(true);
            // Forces layout to run now, since the stage area was inactive while its buttons were
            // added.
            LayoutRebuilder.ForceRebuildLayoutImmediate(stageArea.GetComponent<RectTransform>());
        }
    }
}
