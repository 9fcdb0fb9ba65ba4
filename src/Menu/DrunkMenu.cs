/*
 * A menu made of several MenuScreens, together with named menu-wide sprites and the list of
 * players allowed to control it. GetActiveScreen treats the first Active screen as the current
 * one. LoadContent ties each screen to the menu manager and to this menu, applies the menu's
 * pulsate and magnify effects, and loads screens and sprites; UnloadContent unloads both
 * collections and then empties them. ChangeActiveMenuScreen swaps the active screen by title,
 * moves event registration along with it, and shows or hides menu-wide sprites for the new screen.
 * Update runs only the active screen, and Draw only the menu-wide sprites.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using DrunkLib.Graphics2D;
using DrunkLib.Util;
using DrunkLib.Core;
#endregion

namespace DrunkLib.Menu
{
    public class DrunkMenu
    {
        #region Fields
        /// <summary>
        /// When true, ChangeActiveMenuScreen returns without changing anything.
        /// </summary>
        bool lockToCurrentScreen;
        /// <summary>
        /// True only while ChangeActiveMenuScreen runs. While it is set, GetActiveScreen and
        /// GetScreen return null, so code run by a screen's RegisterEvents or UnregisterEvents
        /// during the switch finds no active screen.
        /// </summary>
        bool wasScreenChanged;
        /// <summary>
        /// Set true by the constructor; while true, AddMenuScreen and RemoveMenuScreen load and
        /// unload the screen's content themselves.
        /// </summary>
        bool manageScreenContent;
        bool pulsate;
        bool magnify;

        List<PlayerIndex> controllingPlayerList;
        List<MenuScreen> screenList;

        MenuManager menuManager;

        /// <summary>
        /// Maps a key of AdditionalMenuElements to the titles of the screens on which that element
        /// is hidden.
        /// </summary>
        Dictionary<string, List<string>> hideAdditionalElementsOnChangeScreens;
        Dictionary<string, Drunk2DGameObject> additionalMenuElements;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public DrunkMenu()
        {
            this.ControllingPlayerList = new List<PlayerIndex>();
            this.manageScreenContent = true;
            this.ScreenList = new List<MenuScreen>();

            this.AdditionalMenuElements = new Dictionary<string, Drunk2DGameObject>();
            this.Pulsate = false;
            this.Magnify = false;
            this.HideAdditionalElementsOnChangeScreens = new Dictionary<string, List<string>>();
            this.LockToCurrentScreen = false;
            this.wasScreenChanged = false;
        }
        #endregion

        #region Properties
        [ContentSerializerIgnore]
        public bool LockToCurrentScreen
        {
            set { this.lockToCurrentScreen = value; }
            get { return this.lockToCurrentScreen; }
        }
        /// <summary>
        /// Gets a read only list of controlling in game players
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<PlayerIndex> ControllingPlayerList 
        { 
            get { return controllingPlayerList; }
            set { controllingPlayerList = value; }
        }

        /// <summary>
        /// Retrieves the Mneu manager currently handling this menu, etc
        /// </summary>
        [ContentSerializerIgnore]
        public MenuManager MenuManager
        {
            get { return this.menuManager; }
        }

        /// <summary>
        /// Sets the MenuManager object for this Menu. Internally used only.
        /// </summary>
        /// <param name="value"></param>
        internal void SetMenuManager(MenuManager value)
        {
            this.menuManager  = value;
        }

        [ContentSerializer(Optional = true)]
        public bool Pulsate
        {
            get { return pulsate; }
            set { pulsate = value; }
        }

        [ContentSerializer(Optional = true)]
        public bool Magnify
        {
            get { return magnify; }
            set { magnify = value; }
        }

        [ContentSerializer(CollectionItemName = "MenuScreen")]
        public List<MenuScreen> ScreenList
        {
            get { return screenList; }
            set { screenList = value; }
        }

        [ContentSerializer(Optional = true)]
        public Dictionary<string, List<string>> HideAdditionalElementsOnChangeScreens
        {
          get{ return this.hideAdditionalElementsOnChangeScreens; }
          set{ this.hideAdditionalElementsOnChangeScreens = value; }
        }

        [ContentSerializer(CollectionItemName = "MenuElement", Optional = true)]
        public Dictionary<string, Drunk2DGameObject> AdditionalMenuElements
        {
            get { return additionalMenuElements; }
            set { additionalMenuElements = value; }
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Load content for the Menu screen.
        /// </summary>
        public void LoadContent(ref ContentManager content)
        {
            foreach (MenuScreen menuScreen in this.ScreenList)
            {
                menuScreen.SetManager(this.MenuManager);
                menuScreen.ParentMenu = this;
                menuScreen.IsExiting = false;

                // Pulsate and Magnify are passed down only when true and the screen does not
                // ignore parent effects; a false menu flag leaves the screen's own value in place.
                if (Pulsate)
                    if (!menuScreen.IgnoreParentEffectsOnTextandImages)
                        menuScreen.Pulsate = this.Pulsate;

                if (Magnify)
                    if (!menuScreen.IgnoreParentEffectsOnTextandImages)
                        menuScreen.Magnify = this.Magnify;

                // Manager, parent and effect flags are all set before the screen's own LoadContent
                // runs.
                menuScreen.LoadContent(ref content);
            }

            foreach (KeyValuePair<string, Drunk2DGameObject> sprite in AdditionalMenuElements)
            {
                sprite.Value.LoadContent(ref content);
            }
        }

        /// <summary>
        /// Unload content for the Menu Screen.
        /// </summary>
        public void UnloadContent()
        {
            foreach (MenuScreen menuScreen in this.ScreenList)
            {
                menuScreen.UnloadContent();
            }
            // Both collections are emptied, so a later LoadContent finds no screens or elements
            // until they are added again.
            this.ScreenList.Clear();

            foreach (KeyValuePair<string, Drunk2DGameObject> sprite in AdditionalMenuElements)
            {
                sprite.Value.UnloadContent();
            }
            AdditionalMenuElements.Clear();
        }

        /// <summary>
        /// Adds a new screen to the Menu.
        /// Screens are text Menus that the user can navigate through, e.g.
        /// a title menu, an options menu, a title menu, etc.
        /// </summary>
        public void AddMenuScreen(MenuScreen screen)
        {
            screen.SetManager(this.MenuManager);
            screen.IsExiting = false;
            // Content comes from the game's own ContentManager, and the screen is loaded before it
            // joins ScreenList.
            if (this.manageScreenContent)
            {
                ContentManager content = DrunkGame.Instance.Content;
                screen.LoadContent(ref content);
            }
            this.ScreenList.Add(screen);
        }

        /// <summary>
        /// Remove a given screen from the display.
        /// </summary>
        public void RemoveMenuScreen(MenuScreen screen)
        {
            if (this.manageScreenContent)
            {                
                screen.UnloadContent();
            }

            this.ScreenList.Remove(screen);
        }

        /// <summary>
        /// Registers all menu entry event handlers.
        /// </summary>
        public void RegisterEvents()
        {
            if (this.GetActiveScreen() != null)
                this.GetActiveScreen().RegisterEvents();
        }

        /// <summary>
        /// Unregisters all Menu-entry event handlers.
        /// </summary>
        public void UnregisterEvents()
        {
            if (this.GetActiveScreen() != null)
                this.GetActiveScreen().UnregisterEvents();
        }

        /// <summary>
        /// Retrieves the active menu screen (or state) for this menu
        /// </summary>
        /// <returns></returns>
        public MenuScreen GetActiveScreen()
        {
            // Returns the first screen whose state is Active, or null during a screen change or
            // when no screen is active.
            if (this.wasScreenChanged)
                return null;

            foreach (MenuScreen screen in screenList)
                if (screen.ScreenState == MenuState.Active)
                    return screen;
            return null;
        }

        public MenuScreen GetScreen(string screenName)
        {
            if (this.wasScreenChanged)
                return null;

            foreach (MenuScreen screen in this.ScreenList)
                if (screen.MenuTitle == screenName)
                    return screen;

            // An unknown title throws ArgumentException, whereas GetActiveScreen returns null.
            throw new ArgumentException("Non-existent menu screen specified");
        }

        public void ChangeActiveMenuScreen(string menuScreenName, bool storePreviuousMenu)
        {
            if (this.LockToCurrentScreen)
                return;

            // GetActiveScreen and GetScreen return null from here until the flag is cleared after
            // the loop.
            this.wasScreenChanged = true;
            string storedScreen = string.Empty;
            MenuScreen lastScreen = null;
            // A single pass both hides the currently active screen and activates the screen titled
            // menuScreenName.
            foreach (MenuScreen screen in ScreenList)
            {
                // Deactivate first
                if (screen.ScreenState == MenuState.Active)
                {
                    storedScreen = screen.MenuTitle;

                    if (screen.OnLeaveResetPos)
                    {
                        // The position is reset by starting at entry 0 and stepping past
                        // LabelEntry items. For example, entries Label, Label, Button end at
                        // SelectedEntry 2, the first entry that is not a label.
                        screen.SelectedEntry = 0;

                        LabelEntry label = screen.MenuEntries[screen.SelectedEntry] as LabelEntry;
                        while (label != null)
                        {
                            screen.SelectedEntry++;
                            label = screen.MenuEntries[screen.SelectedEntry] as LabelEntry;
                        }
                    }

                    foreach (MenuEntry entry in screen.MenuEntries)
                        entry.IsSelected = false;

                    foreach (KeyValuePair<string, Drunk2DGameObject> sprite in screen.AdditionalMenuScreenElements)
                    {
                        sprite.Value.IsDrawEnabled = false;
                    }

                    // The old screen is marked Hidden before its events are unregistered, while
                    // the new screen registers its events before being marked Active.
                    screen.ScreenState = MenuState.Hidden;
                    screen.UnregisterEvents();
                }
                // then activate the new one
                else if (screen.MenuTitle == menuScreenName)
                {
                    screen.WasActivatedFromChangeScreen = true;
                    lastScreen = screen;
                    foreach (KeyValuePair<string, Drunk2DGameObject> sprite in screen.AdditionalMenuScreenElements)
                    {
                        sprite.Value.IsDrawEnabled = true;
                    }

                    screen.RegisterEvents();
                    screen.ScreenState = MenuState.Active;
                }
            }
            this.wasScreenChanged = false;

            // For each element key, its screen list is scanned: a match with the new screen hides
            // the element and stops, and each non-match shows it. With the list Options, Credits,
            // switching to Credits ends hidden and switching to Title ends shown; an empty list
            // leaves the element unchanged.
            foreach (KeyValuePair<string, List<string>> pair in this.HideAdditionalElementsOnChangeScreens)
            {
                foreach (string screenName in pair.Value)
                {
                    if (screenName == menuScreenName)
                    {
                        this.AdditionalMenuElements[pair.Key].IsDrawEnabled = false;
                        break;
                    }
                    else
                    {
                        this.AdditionalMenuElements[pair.Key].IsDrawEnabled = true;
                    }
                }
            }

            // The new screen's back target becomes the title of the screen just left, or an empty
            // string if no screen was active.
            if (storePreviuousMenu)
                lastScreen.OnBackGoToMenu = storedScreen;
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting or cancelling 
        /// the menu. 
        /// </summary>
        public void Update(ref GameTime gameTime)
        {
            // The screen is told that another screen has focus whenever the game window is not
            // active.
            bool otherScreenHasFocus = !DrunkGame.Instance.IsActive;

            // Update each nested MenuScreen object.
            if (this.GetActiveScreen() != null)
                this.GetActiveScreen().Update(ref gameTime, otherScreenHasFocus);

            // Only elements with IsUpdateEnabled are updated; screens other than the active one
            // are not updated at all.
            foreach (KeyValuePair<string, Drunk2DGameObject> sprite in AdditionalMenuElements)
            {
                if (sprite.Value.IsUpdateEnabled)
                {
                    sprite.Value.Update(ref gameTime);
                }
            }
        }
        
        /// <summary>
        /// Draws the menu.
        /// </summary>
        public void Draw(ref GameTime gameTime)
        {
            // Only the menu-wide elements are drawn here; this method does not draw any screen.
            foreach (KeyValuePair<string, Drunk2DGameObject> sprite in AdditionalMenuElements)
                if (sprite.Value.IsDrawEnabled)
                    sprite.Value.Draw(ref gameTime);
        }

        #endregion
    }
}
