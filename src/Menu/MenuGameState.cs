/*
 * A menu screen that runs as one game state by wrapping a MenuManager built from an asset name.
 * Leaving the state is a two-step handshake: PreSwitchState starts the "Title" and "Fireworks"
 * animations and drops event listeners, then Update polls both animations each frame and sets
 * PreSwitchTerminated once neither is still updating. After the switch, PostSwitchState clears the
 * highlighted sprites and deselects the character selector entries on each character-selection
 * screen. Loading, unloading, updating, drawing and event registration are all passed to the menu
 * manager alongside the base state.
 */
using DrunkLib.Network;
using Microsoft.Xna.Framework.Input;
using System;
using DrunkLib.Graphics2D;
using DrunkLib.Core;
using DrunkLib.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using DrunkLib.GameStates;

namespace Menu
{
    public class MenuGameState : DrunkGameState
    {
        /// <summary>
        /// Menu on this Screen
        /// </summary>
        public MenuManager MenuScreenManager;
        private string menuAssetName;
        /// <summary>
        /// Builds the manager here, but its content is only loaded later in LoadContent; the flags
        /// set below tell the base state to call the pre- and post-switch hooks.
        /// </summary>
        public MenuGameState( string menuAsset )
        {
            this.menuAssetName = menuAsset;
            MenuScreenManager = new MenuManager( menuAssetName );

            StateType = GameStateType.Menu;
            // we have a pre-switch event (play the exit animations)
            HasPreSwitchEvent = true;
            // we have a post-switch event (reset the character selection screens)
            HasPostSwitchEvent = true;
        }

        /// <summary>
        /// Assumes the menu holds both "Title" and "Fireworks" elements and that both are
        /// Animation2D, since neither lookup nor cast result is checked. The animations started
        /// here are the ones Update waits on before it reports the pre-switch as finished.
        /// </summary>
        public override void PreSwitchState()
        {
            // Play animations
            Animation2D titleAnimation = MenuScreenManager.Menu.AdditionalMenuElements["Title"] as Animation2D;
            Animation2D fireworks = MenuScreenManager.Menu.AdditionalMenuElements["Fireworks"] as Animation2D;
            titleAnimation.Play();
            fireworks.Play();

            // Only the first local gamer is marked not ready, and only when a network session
            // exists; with no session this step is skipped.
            if (NetworkManager.NetSession != null)
                NetworkManager.NetSession.LocalGamers[0].IsReady = false;

            // remove event listeners
            UnregisterEvents();

            // notify that everything went well
            base.PreSwitchState();
        }

        public override void PostSwitchState()
        {
            CharacterSelectorEntry cs1 = null;
            CharacterSelectorEntry cs2 = null;

            // cs1 and cs2 are reset at the end of each matched screen, so every screen collects
            // and deselects its own pair of selectors.
            foreach (MenuScreen ms in MenuScreenManager.Menu.ScreenList)
            {
                if (ms.Type == MenuType.CharacterSelectionScreen)
                {
                    // The "as" cast yields null when the element is not a BackgroundSprite, and
                    // the whole screen is then skipped, selectors included.
                    BackgroundSprite bs = ms.AdditionalMenuScreenElements[( "highlighted_character" )] as BackgroundSprite;
                    if (bs != null)
                    {
                        bs.AssetName = String.Empty;
                        bs.ClearBackground();
                        if (ms.AdditionalMenuScreenElements.ContainsKey("character_to_show"))
                        {
                            bs = ms.AdditionalMenuScreenElements["character_to_show"] as BackgroundSprite;
                            // If "character_to_show" exists but is not a BackgroundSprite,
                            // continue moves to the next screen, so this screen's selectors stay
                            // selected.
                            if (bs == null) continue;
                            bs.AssetName = String.Empty;
                            bs.ClearBackground();
                        }
                        // search for characterselectorentries and deselect them
                        foreach (MenuEntry me in ms.MenuEntries)
                        {
                            CharacterSelectorEntry csEntry = me as CharacterSelectorEntry;
                            if (csEntry != null)
                            {
                                // The first selector found goes to cs1, the second to cs2, and the
                                // search stops there; with three selectors on a screen, the third
                                // keeps its selection.
                                if (cs1 == null) cs1 = csEntry;
                                else
                                {
                                    cs2 = csEntry;
                                    break;
                                }
                            }
                        }
                        if (cs1 != null)
                        {
                            cs1.Selected = false;
                            // Refreshes the linked sprite of this state after deselection.
                            cs1.UpdateLinkedObject(StateName);
                        }
                        if (cs2 != null)
                        {
                            cs2.Selected = false;
                            cs2.UpdateLinkedObject(StateName);
                        }
                        // reset
                        cs1 = cs2 = null;
                    }
                }
            }
            base.PostSwitchState();
        }
        public override void LoadContent(ref ContentManager content)
        {
            MenuScreenManager.LoadContent(ref content);
            base.LoadContent(ref content);

            // Only a "Title" element is checked for; once it is present, "Fireworks" is assumed to
            // be present as well. The menu's own content is loaded before these elements are read.
            if (MenuScreenManager.Menu.AdditionalMenuElements.ContainsKey("Title"))
            {
                // Reset positions
                Animation2D titleAnimation = MenuScreenManager.Menu.AdditionalMenuElements["Title"] as Animation2D;
                Animation2D fireworks = MenuScreenManager.Menu.AdditionalMenuElements["Fireworks"] as Animation2D;
                titleAnimation.ResetPosition();
                fireworks.ResetPosition();
            }
            DrunkGame.Instance.DrunkGameStateManager.UpdateMenuContentsAndValues(ref content );
        }

        public override void UnloadContent()
        {
            MenuScreenManager.UnloadContent();
            base.UnloadContent();
        }

        /// <summary>
        /// Base listeners are enabled before the menu's, and UnregisterEvents disables them in the
        /// same order.
        /// </summary>
        public override void RegisterEvents()
        {
            // renabling Listeners
            base.RegisterEvents();
            MenuScreenManager.Menu.RegisterEvents();
        }

        public override void UnregisterEvents()
        {
            // disabling Listeners
            base.UnregisterEvents();
            MenuScreenManager.Menu.UnregisterEvents();
        }
        /// <summary>
        /// The animation check runs only while a pre-switch is requested. The menu itself is
        /// updated every frame either way.
        /// </summary>
        public override void Update(ref GameTime gameTime)
        {
            if (PreSwitchRequested)
            {
                // we wait for animations to finish before switching away
                Animation2D titleAnimation = MenuScreenManager.Menu.AdditionalMenuElements["Title"] as Animation2D;
                Animation2D fireworks = MenuScreenManager.Menu.AdditionalMenuElements["Fireworks"] as Animation2D;
                bool titleIsUpdating = titleAnimation.IsUpdateEnabled;
                bool fireworksAreUpdating = fireworks.IsUpdateEnabled;
                if (!titleIsUpdating && !fireworksAreUpdating)
                {
                    PreSwitchTerminated = true;
                    // Clearing the request makes this block run once, so the whoosh plays a single
                    // time per switch.
                    PreSwitchRequested = false;

                    // FWOOOOOOSH
                    DrunkGame.Instance.SoundManager.PlaySFX("Menu/Whoosh");
                }
            }
            MenuScreenManager.Update(ref gameTime);
            base.Update(ref gameTime);
        }
        public override void Draw(ref GameTime gameTime)
        {
            MenuScreenManager.Draw(ref gameTime);
            base.Draw(ref gameTime);
        }
    }
}
