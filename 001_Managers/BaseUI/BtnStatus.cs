/*
 * Button states; in BaseBtn only Disable blocks clicks and interactability.
 */
namespace BaseUI
{
    public enum BtnStatus
    {
        Highlight,
        Disable
    }
}
