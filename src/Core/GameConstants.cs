namespace DrunkLib.Core
{
    /// <summary>
    /// Keys of the progress entries that are not mini games.
    /// </summary>
    public static class GameConstants
    {
        public const string ItemIntro = "Intro";
        public const string ItemGameOver = "GameOver";
        public const string ItemMMWinAll = "MMWinAll";
        public const string ItemMMMiniBoss = "MMMiniBoss";
        public const string ItemMMBoss = "MMBoss";
    }

    /// <summary>
    /// Cue names of the sound effects that the library plays.
    /// </summary>
    public static class SoundEffectsList
    {
        public const string ConfirmSelection = "ConfirmSelection";
    }
}
