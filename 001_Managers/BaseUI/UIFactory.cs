namespace BaseUI
{
    /// <summary>
    /// Names the bundle and the prefab of a UI.
    /// </summary>
    public abstract class UIFactory
    {
        public abstract string AssetPath();

        public abstract string UIName();
    }
}
