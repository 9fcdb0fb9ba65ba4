namespace DrunkLib.Graphics2D
{
    /// <summary>
    /// Enumeration to define the way box drawing is to be anchored on the x-axis
    /// </summary>
    public enum HorizontalAlign
    {
        /// <summary>
        /// Horizontal anchor of a drawn box.
        /// </summary>
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Enumeration to define the way box drawing is to be anchored on the y-axis
    /// </summary>
    public enum VerticalAlign
    {
        /// <summary>
        /// Vertical anchor of a drawn box.
        /// </summary>
        Top,
        Middle,
        Bottom
    }
}
