using System.Collections.Generic;
using BaseUI;
using Managers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Splendor
{
    /// <summary>
    /// Main menu screen; wires the start and chapter buttons when the UI is initialised.
    /// </summary>
    public class MainMenuUI : AbstractUI
    {
        [SerializeField] private BaseBtn startGameBtn;
        [SerializeField] private BaseBtn chapterBtn;

        public override void Init0(Dictionary<string, object> param)
        {
            startGameBtn.AddClickListener(StartGame);
            chapterBtn.AddClickListener(ChooseChapter);
        }

        private void StartGame()
        {
            // Opens the game start screen with no intro, playing its sound and taking it from the pool.
            UIManager.GetInst()
                .CreateUI<GameStartUI>(new GameStartUIFactory(), null, UIIntroType.None, true, true);
        }

        private void ChooseChapter()
        {
            UIManager.GetInst().CreateUI<ChapterUI>(new ChapterUIFactory(), null);
        }
    }
}
