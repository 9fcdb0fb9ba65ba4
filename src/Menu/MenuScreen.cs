using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DrunkLib.Core;
using DrunkLib.Input;
using System.Xml.Serialization;
using DrunkLib.Graphics2D;

namespace DrunkLib.Menu
{
    /// <summary>
    /// Base class for screens that contain a menu of options. 
    /// Manages menu entries, and draws the menu.
    /// </summary>
    public class MenuScreen
    {
        #region Events
        /// <summary>
        /// Event raised when the menu screen is been activated
        /// </summary>
        public event EventHandler<ButtonEventArgs> OnScreenActivated;
        /// <summary>
        /// Event raised when the menu screen is been deactivated
        /// </summary>
        public event EventHandler<ButtonEventArgs> OnScreenDeActivated;
        /// <summary>
        /// Event raised when the menu screen is been updated
        /// </summary>
        public event EventHandler<EventArgs> OnUpdate;
        /// <summary>
        /// Event raised when the selected entry changed
        /// </summary>
        public event EventHandler<ButtonEventArgs> OnSelectedEntryChanged;
        #endregion

        #region Fields and Properties
        /// <summary>
        /// The menu title, to be displayed on this screen
        /// </summary>
        string menuTitle;
        public string MenuTitle
        {
            get { return menuTitle; }
            set { menuTitle = value; }
        }
        /// <summary>
        /// The type of the menu screen
        /// </summary>
        MenuType type;
        [ContentSerializerAttribute(Optional = true)]
        public MenuType Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Asset font file
        /// </summary>
        private string assetFont;
        public string AssetFont
        {
            get { return assetFont; }
            set { assetFont = value; }
        }
        /// <summary>
        /// The entry selected by each player index
        /// </summary>
        private Dictionary<PlayerIndex, int> entrySelectedByPlayerIndex;
        [ContentSerializerIgnore]
        public Dictionary<PlayerIndex, int> EntrySelectedByPlayerIndex
        {
            get { return entrySelectedByPlayerIndex; }
            set { entrySelectedByPlayerIndex = value; }
        }
        /// <summary>
        /// The menu parent of this menu screen
        /// </summary>
        private DrunkMenu parentMenu;
        [ContentSerializerIgnore]
        public DrunkMenu ParentMenu
        {
            get { return parentMenu; }
            set { parentMenu = value; }
        }
        /// <summary>
        /// A flag that indicates if multiple choices can exists together for this menu
        /// screen
        /// </summary>
        private bool allowMultipleSelections = false;
        [ContentSerializerAttribute(Optional = true)]
        public bool AllowMultipleSelections
        {
            get { return allowMultipleSelections; }
            set { allowMultipleSelections = value; }
        }
        /// <summary>
        /// The button that moves the selection to the next entry.
        /// </summary>
        private Buttons? nextMenuEntry = null;
        public Buttons? NextMenuEntry
        {
            get { return nextMenuEntry; }
            set { nextMenuEntry = value; }
        }
        /// <summary>
        /// The button that moves the selection to the previous entry.
        /// </summary>
        private Buttons? prevMenuEntry = null;
        public Buttons? PrevMenuEntry
        {
            get { return prevMenuEntry; }
            set { prevMenuEntry = value; }
        }
        /// <summary>
        /// Hold the name of the MenuScreen that as to be activate when someone
        /// click the B button.
        /// </summary>
        private string onBackGoToMenu;
        [ContentSerializerAttribute(Optional = true)]
        public string OnBackGoToMenu
        {
            get { return onBackGoToMenu; }
            set { onBackGoToMenu = value; }
        }
        /// <summary>
        /// Holds a optional collection of images (for the background).
        /// </summary>
        private List<BackgroundSprite> backgroundImages;
        [ContentSerializerAttribute(Optional = true)]
        public List<BackgroundSprite> BackgroundImages
        {
            get { return backgroundImages; }
            set { backgroundImages = value; }
        }
        /// <summary>
        /// The color that will be used for the entries that are been selected.
        /// </summary>
        private Color selectedColor = Color.White;
        public Color SelectedColor
        {
            get { return selectedColor; }
            set { selectedColor = value; }
        }
        /// <summary>
        /// The color that will be used for the entries that are not selected.
        /// </summary>
        private Color unselectedColor = Color.White;
        public Color UnselectedColor
        {
            get { return unselectedColor; }
            set { unselectedColor = value; }
        }
        /// <summary>
        /// Holds a flag that tells if the elements list needs to return
        /// to original position on leave.
        /// </summary>
        private bool onLeaveResetPos;
        [ContentSerializerAttribute(Optional = true)]
        public bool OnLeaveResetPos
        {
            get { return onLeaveResetPos; }
            set { onLeaveResetPos = value; }
        }
        /// <summary>
        /// Holds the starting position of the first entry on the menu screen. All the calc of
        /// the upcoming position of the entries will start from this point.
        /// </summary>
        private Vector2 startPosition = Vector2.Zero;
        public Vector2 StartPosition
        {
            get { return startPosition; }
            set { startPosition = value; }
        }
        /// <summary>
        /// Holds the Vector2 to be used as offset for updating position sprite element
        /// </summary>
        private Vector2 elementsOffset = Vector2.Zero;
        public Vector2 ElementsOffset
        {
            get { return elementsOffset; }
            set { elementsOffset = value; }
        }
        /// <summary>
        /// Holds the Vector2 to be used as offset for updating position text element
        /// </summary>
        private Vector2 textOffset = Vector2.Zero;
        public Vector2 TextOffset
        {
            get { return textOffset; }
            set { textOffset = value; }
        }
        /// <summary>
        /// Holds a flag that tells if the drunk's effects will be effect the text and
        /// the images.
        /// </summary>
        private bool ignoreParentEffectsOnTextandImages;
        [ContentSerializerAttribute(Optional = true)]
        public bool IgnoreParentEffectsOnTextandImages
        {
            get { return ignoreParentEffectsOnTextandImages; }
            set { ignoreParentEffectsOnTextandImages = value; }
        }
        /// <summary>
        /// Instructs the current screen to add the pulsate effect to all
        /// of the current entries.
        /// </summary>
        private bool pulsate;
        [ContentSerializerAttribute(Optional = true)]
        public bool Pulsate
        {
            get { return pulsate; }
            set { pulsate = value; }
        }
        /// <summary>
        /// Instructs the current screen to add the magnify effect to all
        /// of the current entries.
        /// </summary>
        private bool magnify;
        [ContentSerializerAttribute(Optional = true)]
        public bool Magnify
        {
            get { return magnify; }
            set { magnify = value; }
        }
        /// <summary>
        /// Gets the current menu entry index.
        /// </summary>
        int selectedEntry;
        [ContentSerializerIgnore]
        /// <summary>
        /// Gets or sets this menu screen's (first) selected entry
        /// </summary>
        public int SelectedEntry
        {
            get { return selectedEntry; }
            set { selectedEntry = value; }
        }
        /// <summary>
        /// A starting index in the "menu-entries-array" that tells the menu-system where
        /// to start re-calculating the new Vector2 of each "MenuEntry". If this is not
        /// specified no re-calculation will happen.
        /// </summary>
        private int restartCalculatingPosFrom;
        [ContentSerializerAttribute(Optional = true)]
        public int RestartCalculatingPosFrom
        {
            get { return restartCalculatingPosFrom; }
            set { restartCalculatingPosFrom = value; }
        }
        /// <summary>
        /// The index that the entry at RestartCalculatingPosFrom is moved to when
        /// the positions are re-calculated.
        /// </summary>
        private int restartCalculatingPosTo;
        [ContentSerializerAttribute(Optional = true)]
        public int RestartCalculatingPosTo
        {
            get { return restartCalculatingPosTo; }
            set { restartCalculatingPosTo = value; }
        }
        /// <summary>
        /// Holds the Vector2 of the position that will tell the drunk where to start
        /// re-calculating the current entries on the given index. Must be set if you
        /// want you screen to be re-calculated.
        /// </summary>
        private Vector2 startPositionOnRecalc;
        [ContentSerializerAttribute(Optional = true)]
        public Vector2 StartPositionOnRecalc
        {
            get { return startPositionOnRecalc; }
            set { startPositionOnRecalc = value; }
        }
        /// <summary>
        /// Flag that is used by the MenuManager class, so it won't
        /// process the menu twice.
        /// </summary>
        private bool wasActivatedFromChangeScreen;
        [ContentSerializerIgnore]
        public bool WasActivatedFromChangeScreen
        {
            get { return wasActivatedFromChangeScreen; }
            set { wasActivatedFromChangeScreen = value; }
        }
        /// <summary>
        /// The screen font
        /// </summary>
        SpriteFont font;
        [ContentSerializerIgnore]
        public SpriteFont Font
        {
            get { return font; }
        }
        /// <summary>
        /// Gets the current screen state
        /// </summary>
        MenuState screenState;
        [ContentSerializerAttribute(Optional = true)]
        public MenuState ScreenState
        {
            get { return screenState; }
            set
            {
                screenState = value;
                // Activation events and the background toggling only run when backgroundImages is
                // not null. The state itself is stored in every case.
                if (backgroundImages != null)
                {
                    if (value == MenuState.Active)
                    {
                        // The activation handlers are raised before the background images are
                        // re-enabled.
                        if (this.OnScreenActivated != null)
                            this.OnScreenActivated(this, null);
                        //Force enable for this screen's images
                        foreach (BackgroundSprite bs in backgroundImages)
                            bs.IsDrawEnabled = true;
                    }
                    else
                    {
                        if (this.OnScreenDeActivated != null)
                             this.OnScreenDeActivated(this, null);
                        foreach (BackgroundSprite bs in backgroundImages)
                            bs.IsDrawEnabled = false;
                    }
                }
            }
        }
         
        bool isExiting = false;
        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value; }
        }
        /// <summary>
        /// A flag that tells if another screen has the focus
        /// </summary>
        bool otherScreenHasFocus;
        /// <summary>
        /// Gets if this screen is the active screen
        /// </summary>
        public bool IsActive { get { return !this.otherScreenHasFocus && screenState == MenuState.Active; } }
        /// <summary>
        /// Controlling screen manager
        /// </summary>
        MenuManager screenManager;
        [ContentSerializerIgnore]
        public MenuManager ScreenManager { get { return screenManager; } }
        /// <summary>
        /// Sets the manager of this screen object.
        /// </summary>
        /// <param name="n_screenManager"></param>
        internal void SetManager(MenuManager n_screenManager) { screenManager = n_screenManager; }
        /// <summary>
        /// Answer of an entry that is disabled in trial mode.
        /// </summary>
        public const string DisabledInTrialModeText = "This option is not available in the trial version.";
        /// <summary>
        /// Holds a list of scripts to register
        /// </summary>
        private List<Script> scriptList;
        [ContentSerializerAttribute(CollectionItemName = "Script", Optional = true)]
        public List<Script> ScriptList
        {
            get { return scriptList; }
            set { scriptList = value; }
        }
        /// <summary>
        /// A list with all the entries controlled by the current screen
        /// </summary>
        private List<MenuEntry> menuEntries;
        [ContentSerializerAttribute(CollectionItemName = "MenuEntry", Optional = true)]
        public List<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
            set { menuEntries = value; }
        }
        /// <summary>
        /// A list of Drunk2DGameObject objects that will added to the MenuScreen in addition
        /// to its MenuEntries.
        /// </summary>
        private Dictionary<string, Drunk2DGameObject> additionalMenuScreenElements;
        [ContentSerializerAttribute(Optional = true)]
        public Dictionary<string, Drunk2DGameObject> AdditionalMenuScreenElements
        {
            get { return additionalMenuScreenElements; }
            set { additionalMenuScreenElements = value; }
        }
        /// <summary>
        /// Flag that tells if the resources for current screen
        /// was loaded.
        /// </summary>
        bool resourcesLoadedFlag = false;
        /// <summary>
        /// Flag that tells if the events for current screen were registered.
        /// </summary>
        bool isEventsRegistered = false;
        /// <summary>
        /// Gets if the events flag has registered
        /// </summary>
        [ContentSerializerIgnore]
        public bool IsEventsRegistered
        {
            get { return isEventsRegistered; }
            set { isEventsRegistered = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public MenuScreen()
        {
            this.onBackGoToMenu = string.Empty;
            this.menuEntries = new List<MenuEntry>();
            this.menuTitle = string.Empty;
            this.isExiting = false;
            this.selectedEntry = 0;
            // A new screen starts Hidden. Setting it to Active later raises OnScreenActivated.
            this.screenState = MenuState.Hidden;
            this.SelectedColor = Color.White;
            this.UnselectedColor = Color.White;
            this.StartPosition = Vector2.Zero;
            this.ElementsOffset = Vector2.Zero;
            this.TextOffset = Vector2.Zero;
            this.Pulsate = false;
            this.Magnify = false;
            this.backgroundImages = new List<BackgroundSprite>();
            this.OnLeaveResetPos = false;
            this.NextMenuEntry = null;
            this.PrevMenuEntry = null;
            this.additionalMenuScreenElements = new Dictionary<string, Drunk2DGameObject>();
            this.scriptList = new List<Script>();
            this.wasActivatedFromChangeScreen = false;
            // The value -1 means no position recalculation. GetMenuEntryIndex checks
            // RestartCalculatingPosFrom against it.
            this.restartCalculatingPosFrom = -1;
            this.restartCalculatingPosTo = -1;
            this.startPositionOnRecalc = Vector2.Zero;
            this.ignoreParentEffectsOnTextandImages = false;
            this.entrySelectedByPlayerIndex = new Dictionary<PlayerIndex, int>();
            this.allowMultipleSelections = false;
            this.parentMenu = null;
            this.resourcesLoadedFlag = false;
            this.type = MenuType.Standard;
            this.isEventsRegistered = false;
        }
        #endregion

        #region Loading, Unloading and Menu managment

        /// <summary>
        /// Handler of button clicked event. Handles the menu-screen control
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Argument for the event</param>
        public void OnButtonClicked(object sender, ButtonEventArgs e)
        {
            //Check if the right sender hit the virtual button
            if (NextMenuEntry == null || PrevMenuEntry == null)
                throw new ArgumentException("why NextMenuEntry or PrevMenuEntry are not defined");

            bool isControllingPlayer = false;

            // Only players in the parent menu's controlling list may drive this screen. Input from
            // any other pad is ignored.
            foreach (PlayerIndex ctrlPI in parentMenu.ControllingPlayerList)
            {
                if (e.PlayerIndex == ctrlPI) { isControllingPlayer = true; break; }
            }
            if (!isControllingPlayer)
                return; //A foreign player wants to override the menu

            //The screen is not active, so it doesn't matter the button that has been clicked
            if (!this.IsActive)
                return;

            //The screen was just activated from another screen, so there is no need
            //to handle the current screen event.
            if (this.wasActivatedFromChangeScreen)
                return;

            //Check which button from the button list was pressed, and do after
            //that a move to the next or previous entry
            foreach (Buttons b in e.ButtonsList)
            {
                if (b == NextMenuEntry)
                {
                    // With zero or one entries there is nothing to move to. The next pressed
                    // button in the list is still examined.
                    if (this.MenuEntries.Count <= 1)
                        continue;
                    int currentEntry;
                    if (this.allowMultipleSelections)
                        currentEntry = this.entrySelectedByPlayerIndex[e.PlayerIndex];
                    else
                        currentEntry = this.SelectedEntry;
                    currentEntry++;
                    currentEntry = currentEntry % (this.MenuEntries.Count);
                    // Label entries, hidden entries and disabled entries can never hold the
                    // selection, so keep stepping forward with wrap-around until one that can is
                    // found.
                    while (((this.MenuEntries[currentEntry] as LabelEntry) != null)
                        || !this.MenuEntries[currentEntry].Visible || !this.MenuEntries[currentEntry].Enabled)
                    {
                        currentEntry++;
                        currentEntry = currentEntry % (this.MenuEntries.Count);
                    }
                    //Update the selected entry, and raise the event
                    if (this.allowMultipleSelections)
                        this.entrySelectedByPlayerIndex[e.PlayerIndex] = currentEntry;
                    else
                        this.SelectedEntry = currentEntry;
                    if (OnSelectedEntryChanged != null)
                        OnSelectedEntryChanged(this, e);
                    // Only one navigation action is handled per click event, even when several
                    // buttons arrive together.
                    break;
                }
                if (b == PrevMenuEntry)
                {
                    if (this.MenuEntries.Count <= 1)
                        continue;
                    int currentEntry;
                    if (this.allowMultipleSelections)
                        currentEntry = this.entrySelectedByPlayerIndex[e.PlayerIndex];
                    else
                        currentEntry = this.SelectedEntry;
                    currentEntry--;
                    if (currentEntry < 0)
                        currentEntry = this.MenuEntries.Count - 1;
                    // This is the same skip as for the next button, but stepping backwards. Going
                    // below 0 wraps to the last entry.
                    while (((this.MenuEntries[currentEntry] as LabelEntry) != null)
                        || !this.MenuEntries[currentEntry].Visible || !this.MenuEntries[currentEntry].Enabled)
                    {
                        currentEntry--;
                        if (currentEntry < 0)
                            currentEntry = this.MenuEntries.Count - 1;
                    }
                    //Update the selected entry, and raise the event
                    if (this.allowMultipleSelections)
                        this.entrySelectedByPlayerIndex[e.PlayerIndex] = currentEntry;
                    else
                        this.SelectedEntry = currentEntry;
                    if (OnSelectedEntryChanged != null)
                        OnSelectedEntryChanged(this, e);
                    break;
                }
                if (this.Type == MenuType.CharacterSelectionScreen &&
                    (b == Buttons.LeftThumbstickDown || b == Buttons.LeftThumbstickUp))
                {
                    int currentEntry;
                    if (this.allowMultipleSelections)
                        currentEntry = this.entrySelectedByPlayerIndex[e.PlayerIndex];
                    else
                        currentEntry = this.SelectedEntry;
                    // This swaps the selection between two rows of character slots. For example,
                    // 0–2 becomes 6–8, 3–5 becomes 8–10, 6–8 becomes 0–2, and anything higher
                    // drops by 5. So 4 becomes 9 and 9 becomes 4. The result is not checked
                    // against MenuEntries.Count.
                    if (currentEntry <= 2)
                        currentEntry += 6;
                    else if (currentEntry > 2 && currentEntry <= 5)
                        currentEntry += 5;
                    else if (currentEntry > 5 && currentEntry <= 8)
                        currentEntry -= 6;
                    else
                        currentEntry -= 5;

                    //Update the selected entry, and raise the event
                    if (this.allowMultipleSelections)
                        this.entrySelectedByPlayerIndex[e.PlayerIndex] = currentEntry;
                    else
                        this.SelectedEntry = currentEntry;
                    if (OnSelectedEntryChanged != null)
                        OnSelectedEntryChanged(this, e);
                    break;
                }
                if (b == Buttons.B) // B button pressed
                {
                    // This returns only if OnBackGoToMenu is set. The back sound also needs that
                    // target, and it is skipped while the parent menu is locked to the current
                    // screen.
                    this.GoPreviousMenuScreen();
                    if (!string.IsNullOrEmpty(OnBackGoToMenu) && !parentMenu.LockToCurrentScreen)
                        DrunkGame.Instance.SoundManager.PlaySFX("back_to_item"); //Play sound
                    // With OnLeaveResetPos set, leaving the screen puts every cursor back on the
                    // first entry. This covers all four PlayerIndex values and not only the
                    // controlling players.
                    if (this.onLeaveResetPos)
                    {
                        this.SelectedEntry = 0;
                        foreach (PlayerIndex pi in Enum.GetValues(typeof(PlayerIndex)))
                        {
                            this.entrySelectedByPlayerIndex[pi] = 0; //Reset all to zero
                        }
                        //Set the name back to the screen
                        if (this.Type == MenuType.CharacterSelectionScreen)
                        {
                            // Character selectors are reset to their default name and relinked to
                            // the active game state. Then their content is reloaded so that the
                            // shown image matches the reset.
                            ContentManager content = DrunkGame.Instance.Content;
                            foreach (MenuEntry entry in this.MenuEntries)
                            {
                                CharacterSelectorEntry selector = entry as CharacterSelectorEntry;
                                if (selector != null)
                                {
                                    selector.CharacterName = "switch arrows";
                                    selector.UpdateLinkedObject(DrunkGame.Instance.DrunkGameStateManager.GetActiveState().StateName);
                                    selector.LoadContent(ref content);
                                }
                            }
                        }
                    }
                    break;
                }
                // Trial version, allow buying the game
                if (b == Buttons.X)
                {
                    // X only buys the game in trial mode. In the full game the button falls
                    // through and the loop continues.
                    if (Guide.IsTrialMode)
                    {
                        DrunkGame.Instance.SoundManager.PlaySFX("buy_game");
                        DrunkScriptList.Instance.BuyTheGame(this, e);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the screen to his previous screen if
        /// OnBackGoToMenu property was set
        /// </summary>
        public void GoPreviousMenuScreen()
        {
            //go back to previously menu screen
            if (string.IsNullOrEmpty(this.OnBackGoToMenu))
                return;
            this.ScreenManager.Menu.ChangeActiveMenuScreen(OnBackGoToMenu, false);
            // The old selection is cleared after the screen change so that its highlight does not
            // stay when the player comes back.
            if (this.MenuEntries.Count > 0)
                this.MenuEntries[this.SelectedEntry].IsSelected = false;
        }

        /// <summary>
        /// Updates the overall entry selected by each player index.
        /// </summary>
        public void UpdateEntrySelectedByPlayerIndex()
        {
            // The dictionary is rebuilt from scratch, and every controlling player starts on the
            // current SelectedEntry. It stays empty unless multiple selections are allowed and at
            // least one player is controlling.
            this.entrySelectedByPlayerIndex.Clear();
            if (parentMenu.ControllingPlayerList.Count > 0 && this.AllowMultipleSelections)
            {
                foreach (PlayerIndex pi in parentMenu.ControllingPlayerList)
                {
                    entrySelectedByPlayerIndex.Add(pi, selectedEntry);
                }
            }
        }

        /// <summary>
        /// Handler of when an entry of the current screen his changed
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Argument for the event</param>
        public void OnEntryChanged(object sender, EventArgs e)
        {
            //Raise a simple "move" sound
            DrunkGame.Instance.SoundManager.PlaySFX("item_move");
        }

        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        /// <param name="content">Content</param>
        public void LoadContent(ref ContentManager content)
        {
            if (this.AssetFont != null)
                this.font = content.Load<SpriteFont>("font/"+this.AssetFont);

            // Entry content is reloaded on every call. Only the additional elements are loaded a
            // single time.
            foreach (MenuEntry ent in this.menuEntries)
                ent.LoadContent(ref content);

            if (this.menuEntries.Count > 0)
            {
                //check to see if the selected entry is illegal
                while (this.menuEntries[SelectedEntry] as LabelEntry != null)
                    this.SelectedEntry++;

                // Per-player cursors are seeded only on the first load. Later loads keep whatever
                // the players had selected.
                if (!this.resourcesLoadedFlag)
                    this.UpdateEntrySelectedByPlayerIndex();

                // Only needs to happen once, which is why we have a flag here
                if (this.resourcesLoadedFlag)
                    return;

                // Additional elements are loaded once and start hidden. Something else has to turn
                // on IsDrawEnabled before Draw shows them.
                foreach (KeyValuePair<string, Drunk2DGameObject> entry in this.AdditionalMenuScreenElements)
                {
                    entry.Value.LoadContent(ref content);
                    entry.Value.IsDrawEnabled = false; // Disable elements from this screen
                }

                // The flag is set only when the screen has entries. A screen with no entries
                // repeats this block on every load.
                this.resourcesLoadedFlag = true; //Tell that the current screen is been loaded
            }
        }

        public void UnloadContent()
        {
            foreach (MenuEntry ent in this.menuEntries)
                ent.UnloadContent();
            // After unloading, the entry and background lists are emptied. The additional elements
            // are unloaded but stay in the dictionary.
            this.menuEntries.Clear();

            foreach (KeyValuePair<string, Drunk2DGameObject> entry in this.AdditionalMenuScreenElements)
                entry.Value.UnloadContent();

            this.backgroundImages.Clear();
        }

        public void RemoveScript(string eventName, string Action)
        {
            for (int i = 0; i < this.ScriptList.Count; i++)
            {
                // Only scripts that match both the event name and the action are removed.
                if (this.ScriptList[i].EventName == eventName &&
                    this.ScriptList[i].Action == Action)
                {
                    // The next script moves into slot i, so i steps back to check it too.
                    this.ScriptList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Registers all events
        /// </summary>
        public void RegisterEvents()
        {
            // This guard makes registration idempotent, so repeated calls do not attach the input
            // handler twice and do not fire every click twice.
            if (this.isEventsRegistered) return;
            foreach (Script s in this.ScriptList)
            {
                // The pads' "Screen" script (PadSelectionEntry) carries data and names no event.
                if (GetType().GetEvent(s.EventName) == null) continue;
                //Call register event
                DrunkGame.Instance.RegisterEvent(this, DrunkScriptList.Instance, s.EventName, s.Action);
            }
            foreach (MenuEntry entry in this.menuEntries)
                entry.RegisterEvents();

            //Register to input event
            DrunkGame.Instance.InputHandler.OnButtonClicked += new EventHandler<ButtonEventArgs>(this.OnButtonClicked);
            // Every change of selection plays the move sound through OnEntryChanged.
            this.OnSelectedEntryChanged += new EventHandler<ButtonEventArgs>(this.OnEntryChanged);
            this.isEventsRegistered = true;
        }

        /// <summary>
        /// Unregisters all events
        /// </summary>
        public void UnregisterEvents()
        {
            // This mirrors RegisterEvents. It does nothing unless registration happened.
            if (!this.isEventsRegistered) return;
            foreach (Script s in this.ScriptList)
            {
                // The pads' "Screen" script (PadSelectionEntry) carries data and names no event.
                if (GetType().GetEvent(s.EventName) == null) continue;
                //Call unregister event
                DrunkGame.Instance.UnregisterEvent(this, DrunkScriptList.Instance, s.EventName, s.Action);
            }

            foreach (MenuEntry entry in this.menuEntries)
                entry.UnregisterEvents();
            // Removing a newly built delegate still works, because delegates compare equal by
            // target and method.
            DrunkGame.Instance.InputHandler.OnButtonClicked -= new EventHandler<ButtonEventArgs>(this.OnButtonClicked);
            this.OnSelectedEntryChanged -= new EventHandler<ButtonEventArgs>(this.OnEntryChanged);
            this.isEventsRegistered = false;
        }

        /// <summary>
        /// Gets the index from the list with the given entry.
        /// </summary>
        /// <param name="entry">Menu-Entry to search in the list.</param>
        /// <returns>The index in the array if the element was found. If the item
        /// wasn't found then -1 will be returned.</returns>
        public int GetMenuEntryIndex(MenuEntry entry, bool ignoreRestartCalculatingPos)
        {
            // Return -1 right away for entries that are not in this screen, before any side effect
            // on StartPosition can happen.
            if (!this.menuEntries.Contains(entry))
                return -1;

            int cnt = -1;

            foreach (MenuEntry ent in this.menuEntries)
            {
                cnt++;
                if (!ent.Equals(entry))
                    continue;

                // An entry flagged HideOnFullGame only gets an index in trial mode. Otherwise the
                // search falls through and returns -1.
                if (Guide.IsTrialMode || !ent.HideOnFullGame)
                {
                    // Start to recalculate elements position if needed
                    if (!ignoreRestartCalculatingPos && this.restartCalculatingPosFrom != -1 &&
                        cnt >= this.restartCalculatingPosFrom)
                    {
                        // This shifts the index of entries at or after RestartCalculatingPosFrom
                        // down by (From - To). For example, with From = 5 and To = 3, the entry at
                        // 7 is reported as 5. It also has the side effect of moving StartPosition
                        // to StartPositionOnRecalc, so the positions that follow are computed from
                        // there.
                        cnt -= (this.restartCalculatingPosFrom - this.restartCalculatingPosTo);
                        this.StartPosition = this.startPositionOnRecalc;
                    }
                    return cnt;
                }
                
            }

            // Element couldn't be found in the list or was hidden
            return -1;
        }

        /// <summary>
        /// Updates the current screen status and every entry
        /// that exists in this screen.
        /// </summary>
        /// <param name="gameTime">Information relating to the timing of the game</param>
        /// <param name="otherScreenHasFocus">A flag that tells if the current
        /// screen has the focus.</param>
        public void Update(ref GameTime gameTime, bool otherScreenHasFocus)
        {
            // OnUpdate is raised before any state changes on every update, even while the screen
            // is exiting.
            if (this.OnUpdate != null) this.OnUpdate(this, null);

            //In case the screen was just activated from a change screen action
            //then reset the flag that is used for notify that
            if (this.wasActivatedFromChangeScreen)
                this.wasActivatedFromChangeScreen = false;

            // If the menu is exiting, tell the MenuManager
            this.otherScreenHasFocus = otherScreenHasFocus;
            // An exiting screen asks the manager to remove it, but it still updates its entries
            // for this frame.
            if (this.isExiting)
                ScreenManager.Menu.RemoveMenuScreen(this);

            for (int i = 0; i < this.MenuEntries.Count; i++)
            {
                // there is a chance that both players selected the same item, so we need to check it
                List<PlayerIndex> playersSelected = new List<PlayerIndex>();
                bool isSelected = false;
                // In single-selection mode the highlight is always attributed to PlayerIndex.One.
                if (!this.AllowMultipleSelections)
                {
                    // Nothing is shown as selected while another screen has the focus or this
                    // screen is not Active.
                    isSelected = this.IsActive && (i == SelectedEntry);
                    playersSelected.Add(PlayerIndex.One);
                }
                else
                {
                    // In multi-selection mode several players can be on the same entry. Every one
                    // of them is passed to the entry.
                    foreach (KeyValuePair<PlayerIndex, int> kvp in this.entrySelectedByPlayerIndex)
                    {
                        if (kvp.Value == i && this.IsActive)
                        {
                            isSelected = true;
                            playersSelected.Add(kvp.Key);
                        }
                    }
                }
                // Only valid for 360 games
                if (Guide.IsTrialMode || !this.MenuEntries[i].HideOnFullGame)
                    this.MenuEntries[i].Update(isSelected, playersSelected, ref gameTime);
            }
        }

        /// <summary>
        /// Draws the current menu screen.
        /// </summary>
        /// <param name="gameTime">Information relating to the timing of the game</param>
        public void Draw(ref GameTime gameTime)
        {
            // Entries are drawn first, and the additional elements are drawn over them.
            for (int i = 0; i < this.MenuEntries.Count; i++)
            {
                // Only valid for 360 games
                if (Guide.IsTrialMode || !this.MenuEntries[i].HideOnFullGame)
                    this.MenuEntries[i].Draw(ref gameTime);
            }
            foreach (KeyValuePair<string, Drunk2DGameObject> entry in this.AdditionalMenuScreenElements)
            {
                // Only additional elements that have been enabled are drawn. LoadContent disables
                // them at first.
                if (entry.Value.IsDrawEnabled)
                    entry.Value.Draw(ref gameTime);
            }
        }

        public void ClearEntriesList()
        {
            // The index is a ushort, so after a removal at index 0 the decrement wraps it to
            // 65535, and the loop's increment then wraps it back to 0. This keeps the entry that
            // moved into the freed slot from being skipped.
            for (ushort i = 0; i < this.MenuEntries.Count; i++)
            {
                MenuEntry entry = this.MenuEntries[i];
                if (entry.OnRefreshScreenRemoveMe)
                {
                    entry.UnregisterEvents();
                    this.MenuEntries.Remove(entry);
                    // Step back one place because Remove shifted the following entries down by
                    // one.
                    i--;
                }
            }
        }

        #endregion
    }
}
