/*
 * Shared enum sets for the managers: game environment, global event ids, sound sources, sound
 * kinds, and the intro and outro styles that UIManager applies.
 */
namespace Managers
{
    public enum GameEnv
    {
        test = 0,
        prod = 1,
    }

    public enum GlobalEventType
    {
        openGameUI = 0,
        addExp = 1,
    }

    public enum SoundSource
    {
        ui = 0,
        bgm = 1,
        other = 2,
    }

    public enum SoundType
    {
        none = 0,
        click = 1,
        settingChange = 2,
        openUI = 3,
        closeUI = 4,
        openPopup = 5,
        closePopup = 6,
        mainMenuBgm = 7,
        battleBgm = 8,
    }

    public enum UIIntroType
    {
        None = 0,
        /// <summary>
        /// Move makes CreateUI slide the screen in from the right.
        /// </summary>
        Move = 1,
    }

    public enum UIOutroType
    {
        None = 0,
        /// <summary>
        /// Move makes CloseUI slide the screen out to the right before destroying it.
        /// </summary>
        Move = 1,
    }
}
