namespace DrunkLib.Core
{
    /// <summary>
    /// Available game modes
    /// </summary>
    public enum GameMode
    {
        /// <summary>
        /// Game modes that can be chosen.
        /// </summary>
        Classic,
        Battle
    }
}
