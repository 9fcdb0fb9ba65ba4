/*
 * Holds only compile-time string constants, so each value is copied into the code that uses it
 * when that code is compiled.
 */
namespace DrunkLib.Util.Localization
{
    /// <summary>
    /// Resource strings of the library: content paths, font and sound file names, and labels.
    /// </summary>
    public static class Lang
    {
        public const string AssetsRootDirectory = "Content";
        public const string CharactersPath = "Characters\\";
        /// <summary>
        /// Ends in a backslash, so appending ContentFNTDrunkFilename gives Fonts\DrunkFont.
        /// </summary>
        public const string ContentFontsFolder = "Fonts\\";
        public const string ContentFNTDrunkFilename = "DrunkFont";
        public const string ContentFNTInGameFilename = "InGameFont";
        /// <summary>
        /// Already begins with the Content root and ends in a backslash, so appending
        /// ContentSoundXGSFilename gives Content\Sound\DrunkSound.xgs.
        /// </summary>
        public const string ContentSoundRootDirectory = "Content\\Sound\\";
        public const string ContentSoundXGSFilename = "DrunkSound.xgs";
        public const string ContentSoundWaveBankFilename = "DrunkSound.xwb";
        public const string ContentSoundSoundBankFilename = "DrunkSound.xsb";
        public const string FPSValueLabel = "FPS: ";
        /// <summary>
        /// A numeric format string with one decimal place: 59.94 formats as 59.9.
        /// </summary>
        public const string FormatFloatValue = "0.0";
        public const string wdgtSimTrialForMenu = "Guide";
        public const string Supporters = "Supporters";
        public const string chrName1 = "The Supporters";
        public const string chrName2 = "MalePg";
        public const string chrName3 = "Guy";
        public const string chrName4 = "Donna";
        public const string chrName5 = "Lady";
    }
}
