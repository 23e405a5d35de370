/*
 * The animation type a popup was pushed with, kept in BasePopup.AniType.
 */
namespace BaseUI
{
    public enum PopupAniType
    {
        None,
        Bottom,
        BottomAndScale,
        ZoomIn
    }
}
