/*
 * Keeps the list of game states, runs the active one each frame and moves between states behind a
 * faded loading screen. SwitchState records the target and starts the switch. It starts either at
 * once or after the active state's pre-switch step reports that it has ended. Update then fades
 * the loading screen in while lowering music and effect volumes, stops the audio, holds the opaque
 * screen for a delay and calls SwitchToTarget, which deactivates the outgoing state and loads the
 * target. CommitSwitch completes the switch once both are done, resetting the fade, starting the
 * new music and refreshing player tags. The pause menu (OSDGameState) is taken out of the list by
 * LoadContent, is updated and drawn on top of the active state, and is toggled by Start;
 * LoadContent must run before any switch, since it supplies the content manager, loading screens
 * and guest picture used later.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using DrunkLib.Core;
using DrunkLib.Graphics2D;
using Menu;
using DrunkLib.Menu;
using DrunkLib.Network;
using DrunkLib.Input;
using DrunkLib.Util;
#endregion

namespace DrunkLib.GameStates
{
    /// <summary>
    /// Used to add various GameStates of type DrunkGameState, and manage them.
    /// </summary>
    public class DrunkGameStateManager
    {
        /// <summary>
        /// Key into m_LoadingScreen for the screen drawn during a switch; SwitchState picks it at
        /// random among characters that are not locked.
        /// </summary>
        CharactersNames m_CurrentCharName;
        /// <summary>
        /// Milliseconds the opaque loading screen is held after the fade before SwitchToTarget
        /// runs; the constructor sets 1000.
        /// </summary>
        private int m_DelayTimer;
        /// <summary>
        /// Order matters: GetState and GetActiveState return the first match in this list.
        /// </summary>
        private List<DrunkGameState> m_DrunkGameStatesList;
        private Dictionary<CharactersNames, BackgroundSprite> m_LoadingScreen;
        private string m_NextStateName;
        private string m_NextStateParams;
        private bool m_PreloadAllStateContents;
        /// <summary>
        /// The outgoing state, kept from SwitchToTarget until CommitSwitch so its content can be
        /// unloaded after the target has loaded.
        /// </summary>
        private DrunkGameState m_PreSwitchState;
        /// <summary>
        /// Loading-screen opacity on a 0 to 255 scale; it rises by 5 per fade step and goes back to
        /// 0 when a switch commits, unless the new state holds the loading screen.
        /// </summary>
        private float m_ScreenAlpha = 0;
        /// <summary>
        /// Effects volume when the fade began; it sizes each fade step and is restored once the
        /// fade ends.
        /// </summary>
        private float m_SfxVolumeFadeFactor;
        /// <summary>
        /// Running effects volume during the fade, lowered each step and written to the sound
        /// manager.
        /// </summary>
        private float m_SfxVolumeStep;
        /// <summary>
        /// Music volume when the fade began, used the same way as the effects value.
        /// </summary>
        private float m_SoundFadeFactor;
        /// <summary>
        /// Running music volume during the fade.
        /// </summary>
        private float m_SoundStep;
        /// <summary>
        /// Milliseconds gathered since the last fade step or since the hold began.
        /// </summary>
        private int m_TimerElapsedTime;
        /// <summary>
        /// False while the loading screen fades in, true while the opaque screen is held before
        /// SwitchToTarget.
        /// </summary>
        bool m_UnLoadState;
        /// <summary>
        /// gets a value indicating whether switching game states is in progress.
        /// </summary>
        public bool isSwitchingState { get; private set; }

        /// <summary>
        /// Tells the Manager weather to preload all states regardless of their activity level.
        /// </summary>
        public bool PreloadAllStateContents
        {
            get { return m_PreloadAllStateContents; }
            set { m_PreloadAllStateContents = value; }
        }

        private Rectangle m_ScreenBound;

        /// <summary>
        /// Rectangle texture loaded in LoadContent and used as the picture for guest players.
        /// </summary>
        private Texture2D m_ScreenTexture;
        /// <summary>
        /// Content manager passed to LoadContent, reused by SwitchToTarget to load the target state
        /// and the pause menu.
        /// </summary>
        ContentManager m_TemporaryContentManager;

        private Random m_Random;

        /// <summary>
        /// The internal Menu used in the Pause, options and quit functions.
        /// </summary>
        public MenuGameState OSDGameState { get; private set; }

        public DrunkGameStateManager()
        {
            m_UnLoadState = false;
            m_DelayTimer = 1000;
            m_DrunkGameStatesList = new List<DrunkGameState>();
            PreloadAllStateContents = false;
            isSwitchingState = false;
            m_NextStateName = null;
            m_NextStateParams = null;
            m_LoadingScreen = new Dictionary<CharactersNames, BackgroundSprite>();
            m_ScreenAlpha = 0.0f;
            m_SoundFadeFactor = 1f;
            m_SfxVolumeFadeFactor = 1f;
            m_SoundStep = 0;
            m_SfxVolumeStep = 0;
            m_TimerElapsedTime = 0;
            m_ScreenBound = new Rectangle(0, 0, DrunkGame.Instance.GraphicsDevice.Viewport.Width,
                                          DrunkGame.Instance.GraphicsDevice.Viewport.Height);
            m_PreSwitchState = null;
            m_Random = new Random();
            // create the in-game pause-menu.
            OSDGameState = new MenuGameState(LangResource.OSDMenuName);
            OSDGameState.StateName = LangResource.OSDMenuName;
            // Because it is active and first in the list, the pause menu is what GetActiveState
            // returns until LoadContent makes it inactive and removes it from the list.
            OSDGameState.IsActive = true;
            m_DrunkGameStatesList.Add(OSDGameState);
            // add the promo GameState.
            PromoGameState pg = new PromoGameState();
            pg.StateName = LangResource.PromoState;
            // Starts inactive; LoadContent finds it by this name to give it PromoImage.
            pg.IsActive = false;
            m_DrunkGameStatesList.Add(pg);
            // Loading-screen character used until the first SwitchState picks one.
            m_CurrentCharName = CharactersNames.Alien;
        }

        /// <summary>
        /// Adds a GameState to the Manager.
        /// </summary>
        /// <param name="gameState">The GameState to be added.</param>
        public void AddGameState(DrunkGameState gameState)
        {
            m_DrunkGameStatesList.Add(gameState);
        }

        /// <summary>
        /// Removes a GameState from the Manager
        /// </summary>
        /// <param name="gameState">The GameState to be removed.</param>
        public void RemoveGameState(DrunkGameState gameState)
        {
            m_DrunkGameStatesList.Remove(gameState);
        }

        /// <summary>
        /// Gets a GameState that was added to the Manager.
        /// </summary>
        /// <param name="StateName">The name of the GameState to get.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">Thrown in case the GameState is never added.</exception>
        public DrunkGameState GetState(string StateName)
        {
            // Linear search by exact name. With duplicate names the earliest added wins, and an
            // unknown name throws instead of returning null, so SwitchState also throws for an
            // unknown target.
            foreach (DrunkGameState gs in m_DrunkGameStatesList)
            {
                if (gs.StateName == StateName)
                    return gs;
            }
            throw new ArgumentException("GameState " + StateName + " is not found in " +
                                        "the GameStateList,In order to get a GameState it" +
                                        " must have been previously added to the list");
        }

        /// <summary>
        /// Gets the active GameState.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">Thrown when no state is active.</exception>
        public DrunkGameState GetActiveState()
        {
            // First active state in list order. While SwitchToTarget briefly has two states
            // active, the earlier one in the list is returned.
            foreach (DrunkGameState gs in m_DrunkGameStatesList)
            {
                if (gs.IsActive)
                {
                    return gs;
                }
            }
            throw new ArgumentException("There are no GameStates marked as" +
                                        " Active at this time.");
        }

        /// <summary>
        /// Update the GamerTags of the Online Session and the Local game.
        /// </summary>
        public void RefreshGamerTags()
        {
            int local = 0;
            GetActiveState();
            // Remote gamers are written into slot 4 of GamePlayersList, after the four local
            // slots.
            if (NetworkManager.NetSession != null)
            {
                // loop for all remote gamers, the local players are set afterwards.
                foreach (NetworkGamer ng in NetworkManager.NetSession.RemoteGamers)
                {
                    DrunkGame.Instance.GamePlayersList[4].Name = ng.Gamertag;
                    DrunkGame.Instance.GamePlayersList[4].GamerTagImg = ng.GetProfile().GamerPicture;
                    DrunkGame.Instance.GamePlayersList[4].IsGuestPlayer = false;
                }
            }
            // Slots 0 to 3 map to PlayerIndex One to Four. A signed-in gamer supplies the name and
            // picture; any other slot becomes a guest.
            for (int i = 0; i < 4; i++)
            {
                SignedInGamer sg = Gamer.SignedInGamers[(PlayerIndex) i];
                if (sg != null)
                {
                    DrunkGame.Instance.GamePlayersList[i].Name = sg.Gamertag;
                    DrunkGame.Instance.GamePlayersList[i].GamerTagImg = sg.GetProfile().GamerPicture;
                    DrunkGame.Instance.GamePlayersList[i].IsGuestPlayer = false;
                    continue;
                }
                // local counts the guest slots seen so far and is raised before the name is built,
                // so each guest gets a different number.
                local++;
                DrunkGame.Instance.GamePlayersList[i].Name = "Guest_" + (local + 1);
                // Guests use the rectangle texture from LoadContent as their picture.
                DrunkGame.Instance.GamePlayersList[i].GamerTagImg = m_ScreenTexture;
                DrunkGame.Instance.GamePlayersList[i].IsGuestPlayer = true;
            }
        }

        /// <summary>
        /// Called when you want to Switch to a different GameState.
        /// </summary>
        /// <param name="stateName">The GameState you want to switch to.</param>
        /// <param name="Params">Parameters that you need to send to the new GameState.</param>
        public void SwitchState(ref string stateName, ref string Params)
        {
            // A request is ignored while a switch is running or when the target is already the
            // active state; GetState throws ArgumentException for a name never added.
            if (isSwitchingState) { return; }
            if (GetActiveState().Equals(GetState(stateName))) { return; }

            // Next(11) yields 0 to 10, cast to CharactersNames. The draw repeats until
            // GenericProgress.locked marks the name as not locked, so the loading screen shows
            // only unlocked characters.
            m_CurrentCharName = (CharactersNames) m_Random.Next(11);
            while (DrunkGame.Instance.GenericProgress.locked[m_CurrentCharName.ToString()] == true)
            {
                m_CurrentCharName = (CharactersNames) m_Random.Next(11);
            }

            // With a pre-switch event, the active state runs its own step first and
            // isSwitchingState stays false; Update sets it once the state reports
            // PreSwitchTerminated. Without one, the fade starts on the next Update.
            if (GetActiveState().HasPreSwitchEvent)
            {
                GetActiveState().PreSwitchState();
            }
            else
            {
                isSwitchingState = true;
            }
            m_NextStateName = stateName;
            m_NextStateParams = Params;
            // Volumes are captured when the switch is requested, before any pre-switch step runs.
            m_SoundFadeFactor = DrunkGame.Instance.SoundManager.BgVolume;
            m_SoundStep = m_SoundFadeFactor;
            m_SfxVolumeFadeFactor = DrunkGame.Instance.SoundManager.SfxVolume;
            m_SfxVolumeStep = m_SfxVolumeFadeFactor;
            DrunkGame.Instance.LoggerClient.Log("Switching to GameState " + stateName);
        }
        
        /// <summary>
        /// Called when you want to switch to a different menu as OSD.
        /// </summary>
        /// <param name="menuScreenName"></param>
        public void SetOSDActiveScreen(string menuScreenName)
        {
            if (!string.IsNullOrEmpty(menuScreenName))
            {
                if (OSDGameState.MenuScreenManager.Menu.GetActiveScreen() != null &&
                    OSDGameState.MenuScreenManager.Menu.GetActiveScreen().MenuTitle != menuScreenName)
                {
                    OSDGameState.MenuScreenManager.Menu.ChangeActiveMenuScreen(menuScreenName, false);
                }
            }
        }

        /// <summary>
        /// Switches to the new Gamestate.
        /// </summary>
        private void SwitchToTarget()
        {
            
            // The switch commits only once the outgoing state has been deactivated and the target
            // loaded, in whichever order the list reaches them.
            bool isstateunloaded = false;
            bool isstateloaded = false;
            // Hides the pause menu and drops its event handlers and controlling players before the
            // outgoing state loses focus.
            if (OSDGameState.IsActive)
            {
                    OSDGameState.IsActive = false;
                    if (OSDGameState.IsEventsRegistered)
                    { OSDGameState.UnregisterEvents(); }
                    OSDGameState.MenuScreenManager.Menu.ControllingPlayerList.Clear();
            }
            // Suppose the old state is at index 1 and the target at index 3. Index 1 is
            // deactivated, CommitSwitch(true, false) returns false and the loop goes on; index 3
            // is loaded and CommitSwitch(true, true) completes the switch. If the target comes
            // first, CommitSwitch(false, true) does nothing, and the commit happens when the old
            // state is reached, followed by the return.
            foreach (DrunkGameState gs in m_DrunkGameStatesList)
            {
                if (gs.IsActive)
                {
                    if (gs.StateName != m_NextStateName)
                    {
                        // Recorded so CommitSwitch can unload this state's content after the
                        // target is running.
                        m_PreSwitchState = gs;
                        gs.IsActive = false;
                        // Game states drop their characters and players, and the background of
                        // every loaded level stops being drawn.
                        if (gs.StateType == GameStateType.Game)
                        {
                            gs.RemoveAllCharacters();
                            gs.RemoveAllGamePlayers();

                            foreach (KeyValuePair<string, Level> kvp in DrunkGame.Instance.LoadedLevels)
                            {
                                kvp.Value.Background.IsDrawEnabled = false;
                            }
                        }
                        gs.UnregisterEvents();
                        isstateunloaded = true;
                        // The post-switch step runs only when the state both has one and has it
                        // enabled.
                        if (gs.HasPostSwitchEvent)
                        {
                            if (gs.PostSwitchEventEnabled)
                            {
                                gs.PostSwitchState();
                            }
                        }
                        if (CommitSwitch(isstateunloaded, isstateloaded))
                        {
                            return;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    
                }
                if (gs.StateName == m_NextStateName)
                {
                    // StateMode receives the switch parameters before LoadContent runs.
                    gs.IsActive = true;
                    gs.StateMode = m_NextStateParams;
                    gs.LoadContent(ref m_TemporaryContentManager);
                    // The pause menu is loaded here only if it is not loaded yet and the active
                    // state uses it.
                    if (!OSDGameState.IsLoaded)
                    {
                        if (GetActiveState().HasOSDMenu)
                        {
                            OSDGameState.LoadContent(ref m_TemporaryContentManager);
                        }
                    }
                    gs.RegisterEvents();
                    isstateloaded = true;
                    CommitSwitch(isstateunloaded, isstateloaded);
               
                }
            }

            
            
            
        }
        
        /// <summary>
        /// Performs checks for unloading the old state and loading the new state.
        /// </summary>
        /// <param name="stateunload">Whether or not the old state has been unloaded.</param>
        /// <param name="stateload">Whether or not the new state has been loaded.</param>
        /// <returns></returns>
        private bool CommitSwitch(bool stateunload, bool stateload)
        {
            // Does its work only when both flags are true and returns true only then;
            // SwitchToTarget uses the result to stop its loop.
            if (stateunload)
            {
                if (stateload)
                {
                    DrunkGame.Instance.LoggerClient.Log("Loaded GameState " + m_NextStateName + " Successfully");
                    // A state that holds the loading screen leaves the opacity at 255, so Draw
                    // keeps showing the opaque screen after the switch.
                    if (!GetActiveState().HoldLoadingScreen)
                    {
                        m_ScreenAlpha = 0.0f;
                    }
                    isSwitchingState = false;
                    m_NextStateName = null;
                    m_NextStateParams = null;
                    if (!string.IsNullOrEmpty(GetActiveState().StateBgMusic))
                    {
                        DrunkGame.Instance.SoundManager.PlayBgMusic(GetActiveState().StateBgMusic, true);
                    }
                    // The outgoing state is unloaded after the target has loaded, and only if its
                    // UnloadContentOnSwitch is set.
                    if (m_PreSwitchState != null)
                    {
                        if (m_PreSwitchState.UnloadContentOnSwitch)
                        {
                            m_PreSwitchState.UnloadContent();
                        }
                        m_PreSwitchState = null;
                    }

                    // Player tags are refreshed after every committed switch.
                    RefreshGamerTags();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates menu game states contents and values, this is needed when changing the screen dimensions or the screen resolution.
        /// </summary>
        /// <param name="content"></param>
        public void UpdateMenuContentsAndValues(ref ContentManager content)
        {
            // Only MenuGameState instances whose StateType is Menu are refreshed.
            foreach (DrunkGameState gs in m_DrunkGameStatesList)
            {
                MenuGameState mgm = gs as MenuGameState;
                if (mgm != null)
                {
                    if (mgm.StateType == GameStateType.Menu)
                    {
                        SetActiveMenuContent(ref content, mgm);
                    }
                }
            }
            // The pause menu is handled separately because LoadContent removes it from the list.
            SetActiveMenuContent(ref content, OSDGameState);
        }

        /// <summary>
        /// Sets a menu's content and values.
        /// </summary>
        /// <param name="mgs">The menu's MenuGameState.</param>
        private void SetActiveMenuContent(ref ContentManager content, MenuGameState mgs)
        {
            // Menus that have not been built yet are skipped.
            if (mgs.MenuScreenManager == null) { return; }
            if (mgs.MenuScreenManager.Menu == null) { return; }
            foreach (MenuScreen ms in mgs.MenuScreenManager.Menu.ScreenList)
            {
                //character selection screen
                if (ms.Type == MenuType.CharacterSelectionScreen)
                {
                    // For each character marked false (unlocked) in GenericProgress.locked, the
                    // button entry of the same name gets the per-character image for both looks
                    // and reloads it; for example, key Alien gives
                    // Fonts/SelectionScreen/SmallText/Alien. There is no continue after this
                    // block, so the screen is also checked against the options titles below.
                    foreach(KeyValuePair<string, bool> kvp in DrunkGame.Instance.GenericProgress.locked)
                    {
                        if (kvp.Value == false)
                        {
                            foreach (MenuEntry me in ms.MenuEntries)
                            {
                                if (me.Name == kvp.Key)
                                {
                                    ButtonEntry be = me as ButtonEntry;
                                    if (be != null)
                                    {
                                        be.SelectedAsset = "Fonts/SelectionScreen/SmallText/" + kvp.Key;
                                        be.UnSelectedAsset = be.SelectedAsset;
                                        be.LoadContent(ref content);
                                    }
                                }
                            }
                        }
                    }
                }
                //System Options screen
                if (ms.MenuTitle == LangResource.SystemOptionsScreenTitle)
                {
                    foreach (MenuEntry me in ms.MenuEntries)
                    {
                        SpinBoxEntry sbe = me as SpinBoxEntry;
                        if (sbe != null)
                        {
                            // Each spin box is matched by its text against the localized names.
                            if (sbe.Text == LangResource.HorzScreenOffsetSpinBoxName)
                            {
                                // EmitValueChangedEvent is off during each assignment, so copying
                                // the current setting into the control does not emit its change
                                // event.
                                sbe.EmitValueChangedEvent = false;
                                sbe.Value = Convert.ToInt16(DrunkGame.Instance.SpriteBatch.ScreenPositionAdjust.X);
                                sbe.EmitValueChangedEvent = true;
                            }
                            else if (sbe.Text == LangResource.VertScreenOffsetSpinBoxName)
                            {
                                sbe.EmitValueChangedEvent = false;
                                sbe.Value = Convert.ToInt16(DrunkGame.Instance.SpriteBatch.ScreenPositionAdjust.Y);
                                sbe.EmitValueChangedEvent = true;
                            }
                            else if (sbe.Text == LangResource.ScreenScaleSpinBoxName)
                            {
                                sbe.EmitValueChangedEvent = false;
                                // Scale is shown as a percentage: a ScreenDimensions value of 0.9
                                // gives 90.
                                sbe.Value = Convert.ToInt16(DrunkGame.Instance.SpriteBatch.ScreenDimensions * 100);
                                sbe.EmitValueChangedEvent = true;
                            }
                        }
                    }
                    // Skips the audio check for this screen.
                    continue;
                }
                //Audio Options screen
                if (ms.MenuTitle == LangResource.AudioOptionsScreenTitle)
                {
                    foreach (MenuEntry me in ms.MenuEntries)
                    {
                        SpinBoxEntry sbe = me as SpinBoxEntry;
                        if (sbe != null)
                        {
                            if (sbe.Text == LangResource.BGMusicSpinBoxName)
                            {
                                sbe.EmitValueChangedEvent = false;
                                // Volumes are shown as percentages: BgVolume 0.75 gives 75.
                                // Convert.ToInt16 rounds a fractional product to the nearest
                                // integer.
                                sbe.Value = Convert.ToInt16(DrunkGame.Instance.SoundManager.BgVolume * 100);
                                sbe.EmitValueChangedEvent = true;
                            }
                            else if (sbe.Text == LangResource.SfxSpinBoxName)
                            {
                                sbe.EmitValueChangedEvent = false;
                                sbe.Value = Convert.ToInt16(DrunkGame.Instance.SoundManager.SfxVolume * 100);
                                sbe.EmitValueChangedEvent = true;
                            }
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Load all managed game states and all of their content references and variables.
        /// </summary>
        /// <param name="content">The ContentManager to load game states content.</param>
        public void LoadContent(ref ContentManager content)
        {
            // Kept for SwitchToTarget, which later loads states and the pause menu with it.
            m_TemporaryContentManager = content;
            // One loading screen per character name, looked up by m_CurrentCharName.
            m_LoadingScreen = content.Load<Dictionary<CharactersNames, BackgroundSprite>>(@"Graphics2D\LoadingScreen\LoadingScreen");
            m_ScreenTexture = content.Load<Texture2D>(@"Texture2D\Rectangle");
            // The promo state must still be in the list under LangResource.PromoState, or GetState
            // throws.
            PromoGameState pg = GetState(LangResource.PromoState) as PromoGameState;
            pg.PromoImage = content.Load<Texture2D>(@"Graphics2D\TitleScreen\Promo\Promo");
            OSDGameState.LoadContent(ref content);
            // The pause menu is loaded while still active from the constructor, then made inactive
            // so it appears only when opened.
            OSDGameState.IsActive = false;
            // From here on, Start presses reach InputHandler_OnButtonClicked, which toggles the
            // pause menu.
            DrunkGame.Instance.InputHandler.OnButtonClicked += InputHandler_OnButtonClicked;
            for (ushort i = 0; i < m_DrunkGameStatesList.Count; i++)
            { // in case of the menu state is set to loaded earlier.
                if (m_DrunkGameStatesList[i].StateName == LangResource.OSDMenuName)
                {
                    // Removing at i shifts the next state into slot i, so i steps back for the
                    // loop to check that state next.
                    m_DrunkGameStatesList.Remove(m_DrunkGameStatesList[i]);
                    // With the pause menu at index 0, i-- wraps the ushort to 65535 and the loop's
                    // i++ wraps it back to 0, under C#'s default unchecked arithmetic.
                    i--;
                    continue;
                }
                // Only active states are loaded now, unless PreloadAllStateContents is set; the
                // others load when SwitchToTarget reaches them. The IsLoaded and
                // IsEventsRegistered checks skip work that is already done.
                if (m_DrunkGameStatesList[i].IsActive || PreloadAllStateContents)
                {
                    if (!m_DrunkGameStatesList[i].IsLoaded)
                    {
                        m_DrunkGameStatesList[i].LoadContent(ref content);
                    }
                    if (!m_DrunkGameStatesList[i].IsEventsRegistered)
                    {
                        m_DrunkGameStatesList[i].RegisterEvents();
                    }
                    // The pause menu's events are registered once, by the first loaded state that
                    // uses the menu.
                    if (m_DrunkGameStatesList[i].HasOSDMenu && OSDGameState.IsEventsRegistered == false)
                    {
                        OSDGameState.RegisterEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Unloads all managed game states and all of their content references and variables.
        /// </summary>
        public void UnloadContent()
        {
            // Each state is unloaded and unregistered only if it currently is loaded or
            // registered, so states never loaded are skipped.
            foreach (DrunkGameState gs in m_DrunkGameStatesList)
            {
                if (gs.IsLoaded)
                {
                    gs.UnloadContent();
                }
                if (gs.IsEventsRegistered)
                {
                    gs.UnregisterEvents();
                }
            }
            // The pause menu is outside the list, so it is unloaded here on its own.
            OSDGameState.UnloadContent();
        }

        /// <summary>
        /// Updates all active game states.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(ref GameTime gameTime)
        {
            foreach (DrunkGameState gs in m_DrunkGameStatesList)
            {
                if (gs.IsActive)
                {
                    // do not update a game state in case of the guide or another game state are activated.
                    if ((!isSwitchingState && !Guide.IsVisible) || (!isSwitchingState && Guide.IsVisible && !gs.PauseOnGuideVisible))
                    {
                            // When the pause menu is open it is updated first, and the state
                            // underneath keeps running only if its PauseOnOSDVisible is false.
                            // Nothing is updated while a switch is running.
                            if (OSDGameState.IsActive)
                            {
                                OSDGameState.Update(ref gameTime);
                                if(!gs.PauseOnOSDVisible)
                                {
                                    gs.Update(ref gameTime);
                                }
                            }
                            else
                            {
                                gs.Update(ref gameTime);
                            }
                    }
                }
            }
            // A state with a pre-switch event starts the fade only when it sets
            // PreSwitchTerminated; the flag is cleared so the signal is taken once.
            if (GetActiveState().PreSwitchTerminated == true)
            {
                if (GetActiveState().HasPreSwitchEvent == true)
                {
                    isSwitchingState = true;
                    GetActiveState().PreSwitchTerminated = false;
                }
            }
            if (isSwitchingState)
            {
                // The elapsed time is cast to int, so fractional milliseconds are dropped each
                // frame.
                m_TimerElapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (!m_UnLoadState)
                {
                    // Fade phase: a step runs only after at least 10 ms have gathered, and the
                    // timer then restarts from 0.
                    if (m_TimerElapsedTime < 10)
                    {
                        return;
                    }
                    m_TimerElapsedTime = 0;
                    // note that this value is dependant of the frame rate, and can be faster than normal.
                    m_ScreenAlpha = MathHelper.Clamp(m_ScreenAlpha + 5.0f, 0.0f, 255.0f);
                    // Each step lowers a volume by 5/255 of its starting value, so it nears 0 as
                    // the opacity reaches 255. For example, a music volume of 0.51 falls by 0.01
                    // per step.
                    m_SoundStep -= 5 * m_SoundFadeFactor / 255f;
                    m_SfxVolumeStep -= 5 * m_SfxVolumeFadeFactor / 255f;
                    DrunkGame.Instance.SoundManager.BgVolume = m_SoundStep;
                    DrunkGame.Instance.SoundManager.SfxVolume = m_SfxVolumeStep;
                }
                else
                {
                    // Hold phase: after m_DelayTimer milliseconds behind the opaque screen, the
                    // target is switched in, and the return skips the check below.
                    if (m_TimerElapsedTime >= m_DelayTimer)
                    {
                        m_UnLoadState = false;
                        m_TimerElapsedTime = 0;
                        SwitchToTarget();
                        return;
                    }
                }
                // Runs in the same frame the opacity reaches 255. Audio stops and the volumes go
                // back to their pre-fade values, so the music CommitSwitch starts plays at the
                // normal level.
                if (m_ScreenAlpha >= 255.0f && !m_UnLoadState)
                {
                    m_UnLoadState = true;
                    DrunkGame.Instance.SoundManager.StopBgMusic();
                    if (DrunkGame.Instance.SoundManager.SfxCue != null)
                    {
                        DrunkGame.Instance.SoundManager.SfxCue.Stop(AudioStopOptions.Immediate);
                    }
                    DrunkGame.Instance.SoundManager.BgVolume = m_SoundFadeFactor;
                    m_SoundStep = m_SoundFadeFactor;
                    DrunkGame.Instance.SoundManager.SfxVolume = m_SfxVolumeFadeFactor;
                    m_SfxVolumeStep = m_SfxVolumeFadeFactor;
                    m_TimerElapsedTime = 0;
                }
            }
        }

        /// <summary>
        /// this event is triggered when ever a button is clicked, this event is used to activate and deactivate the internal menu.
        /// </summary>
        /// <param name="sender">The event's sender.</param>
        /// <param name="e">The event arguments.</param>
        void InputHandler_OnButtonClicked(object sender, ButtonEventArgs e)
        {
            // Start toggles the menu. The pressing player opens it if it is closed; otherwise the
            // menu closes only if that player is among its controlling players.
            foreach (Buttons button in e.ButtonsList)
            {
                if (button == Buttons.Start && GetActiveState().HasOSDMenu)
                {
                    if (ActivateOSDMenu(string.Empty, e.PlayerIndex))
                    {
                        break;
                    }
                    foreach (PlayerIndex pi in OSDGameState.MenuScreenManager.Menu.ControllingPlayerList)
                    {
                        // Returns at once, because DeActivateOSDMenu has just cleared the list
                        // being looped over.
                        if (pi == e.PlayerIndex && DeActivateOSDMenu())
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Activates the internal menu.
        /// </summary>
        /// <param name="startingMenuScreen">The menu screen to show first, or empty to keep the current one.</param>
        /// <param name="index">The player who takes control of the menu.</param>
        public bool ActivateOSDMenu(string startingMenuScreen, PlayerIndex index)
        {
            // Opens only when the menu is inactive and its events are unregistered; the bool tells
            // the caller whether it opened.
            if (!OSDGameState.IsActive && OSDGameState.IsEventsRegistered == false)
            {
                OSDGameState.IsActive = true;
                OSDGameState.RegisterEvents();
                // The player who opens the menu becomes a controlling player, which the Start
                // handler checks before closing it.
                OSDGameState.MenuScreenManager.Menu.ControllingPlayerList.Add(index);
                if (!string.IsNullOrEmpty(startingMenuScreen))
                {
                    OSDGameState.MenuScreenManager.Menu.ChangeActiveMenuScreen(startingMenuScreen, false);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// DeActivates the internal menu.
        /// </summary>
        public bool DeActivateOSDMenu()
        {
            // Closes only when the menu is active and registered, clearing every controlling
            // player.
            if (OSDGameState.IsActive && OSDGameState.IsEventsRegistered)
            {
                OSDGameState.IsActive = false;
                OSDGameState.UnregisterEvents();
                OSDGameState.MenuScreenManager.Menu.ControllingPlayerList.Clear();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws all active game state objects onto the Sprite Batch buffer.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Draw(ref GameTime gameTime)
        {
            // The pause menu is drawn right after each active state, so it appears above it.
            foreach (DrunkGameState gs in m_DrunkGameStatesList)
            {
                if (gs.IsActive)
                {
                    gs.Draw(ref gameTime);
                    if (OSDGameState.IsActive)
                    {
                        OSDGameState.Draw(ref gameTime);
                    }
                }
            }
            // The loading overlay is drawn last, over everything, while switching or while the
            // active state holds the loading screen; m_ScreenAlpha sets its opacity, from 0
            // (transparent) to 255 (opaque).
            if (isSwitchingState || GetActiveState().HoldLoadingScreen)
            {
                m_LoadingScreen[m_CurrentCharName].DefaultColor = new Color(255, 255, 255, (int)m_ScreenAlpha);
                m_LoadingScreen[m_CurrentCharName].Draw(ref gameTime);
            }
        }

    }
}
