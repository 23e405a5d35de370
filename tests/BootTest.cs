/*
 * Boots with the default loader and checks that the main menu names the player "guest" without
 * logging exceptions.
 */
using Xunit;

public class BootTest
{
    [Fact]
    public void BootShowsTheMainMenuWithTheGuest()
    {
        Game.Boot();
        Assert.Empty(Game.Errors);
        Assert.Equal("guest", Game.Find("UIRoot/SplendorMainMenu(Clone)/playerInfo/nameTxt").GetComponent<TMPro.TMP_Text>().text);
    }
}
