namespace DrunkLib.Util
{
    /// <summary>
    /// Names of the states, menu screens and options entries that the library looks up.
    /// </summary>
    public static class LangResource
    {
        public const string OSDMenuName = "OSDMenu";
        public const string PromoState = "PurchaseGameWindow";
        public const string SystemOptionsScreenTitle = "System Options";
        public const string AudioOptionsScreenTitle = "Audio Options";
        public const string HorzScreenOffsetSpinBoxName = "Horizontal Offset";
        public const string VertScreenOffsetSpinBoxName = "Vertical Offset";
        public const string ScreenScaleSpinBoxName = "Screen Scale";
        public const string BGMusicSpinBoxName = "Music Volume";
        public const string SfxSpinBoxName = "Effects Volume";
    }

    /// <summary>
    /// Each action is the name of the DrunkScriptList method that reads its arguments.
    /// </summary>
    public static class ScriptActions
    {
        public const string CHGMENU = "ChangeMenu";
        public const string TOGGLEGROUPS = "ChangeVisibilityToEntriesGroup";
        public const string ENABLEINPUTINDEX = "EnableControllingPlayer";
        public const string DISABLEINPUTINDEX = "DisableControllingPlayer";
        public const string CHKFORCONNECTEDPADS = "CheckForConnectedPad";
        public const string CPADFROMNETIDX = "CheckForConnectedPadFromNetIndex";
        public const string HOSTNETSESSION = "HostGame";
        public const string FINDNETWORKSESSION = "RefreshAvailableNetSessionList";
        public const string JOINNETSESSION = "JoinNetworkSession";
        public const string RUMBLEPAD = "RumblePad";
        public const string ENPOSTSW = "EnablePostSwitchEvent";
        public const string DISPOSTSW = "DisablePostSwitchEvent";
        public const string CHGGAMESTATE = "SwitchGameState";
        public const string SETSTATEVAR = "SetStateVar";
        public const string PLAYSFX = "PlaySoundFx";
    }

    public static class ScriptEvents
    {
        public const string CLICK = "OnClicked";
    }

    public static class SysStrConstants
    {
        /// <summary>Separates the arguments of a script.</summary>
        public const string SEP_SYM = "|";
    }

    /// <summary>
    /// Names of the start menu state and of its screens and entries.
    /// </summary>
    public static class ContentEnums
    {
        public const string STARTMENU = "StartMenu";
        public const string SYSLINKCHARSEL = "SYSLINKCHARSEL";
        public const string ONLINECHARSEL = "ONLINECHARSEL";
        public const string NETSESSIONENTRYITEM = "NETSESSIONENTRYITEM";
        public const string SINGLEPLAYER = "SINGLEPLAYER";
        public const string ENDLESSDUO = "ENDLESSDUO";
        public const string TEAMPLAY = "TEAMPLAY";
        public const string COMPETITIONPLAY = "COMPETITIONPLAY";
        public const string TRANSPBKIMG = "Transparent";
    }

    public static class StateName
    {
        /// <summary>Stands for the state named in a variable of the active state.</summary>
        public const string PARENTGAMESTATE = "PARENTGAMESTATE";
    }

    /// <summary>
    /// XACT category names.
    /// </summary>
    public static class General
    {
        public const string XACT_Background = "Music";
        public const string XACT_SFX = "Default";
    }
}
