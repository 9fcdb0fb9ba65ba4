/*
 * A menu entry that draws a texture for its selected and unselected states and optional per-player
 * overlay textures, and raises OnClicked when a controlling player presses A on it. ReadContent
 * fills the asset names, LoadContent turns them into textures, and Draw picks one texture set by
 * IsSelected. RegisterEvents attaches the click handler to the game's input handler. Before
 * raising the event, the handler checks the selection, the screen state and the controlling
 * player, and with multiple selections the player's recorded entry index. In trial mode, an entry
 * marked DisabledInTrialMode shows a message box instead of raising OnClicked.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;

using DrunkLib.Core;
using DrunkLib.Util;
using DrunkLib.Input;
#endregion

namespace DrunkLib.Menu
{
    /// <summary>
    /// A entry in a menu that supports button events.
    /// </summary>
    public sealed class ButtonEntry : MenuEntry
    {
        #region Fields

        /// <summary>
        /// Backing delegate for OnClicked; it stays null until a handler is added, and while it is
        /// null a click neither raises anything nor deselects the entry.
        /// </summary>
        EventHandler<ButtonEventArgs> onClicked = null;

        /// <summary>
        /// Per-player textures, rebuilt by each LoadContent from the two player-to-name maps; Draw
        /// uses one of the two sets, chosen by IsSelected.
        /// </summary>
        Dictionary<PlayerIndex, Texture2D> playerSelectedTextures;
        Dictionary<PlayerIndex, Texture2D> playerUnSelectedTextures;

        /// <summary>
        /// Shared textures loaded from SelectedAsset and UnSelectedAsset; either stays null when
        /// its name is empty, and Draw then skips it.
        /// </summary>
        Texture2D selectedAsset;
        Texture2D unselectedAsset;

        string selectedAssetName;
        string unselectedAssetName;

        /// <summary>
        /// Per-player asset names as read from content; a player with no key here gets no overlay.
        /// </summary>
        Dictionary<PlayerIndex, string> playerSelectedAssetName;
        Dictionary<PlayerIndex, string> playerUnSelectedAssetName;
        #endregion

        #region Initialzation

        /// <summary>
        /// Constructs a new button entry with the specified text.
        /// </summary>
        public ButtonEntry(string text)
            : base(text)
        {
            // Empty names mean no shared texture gets loaded; because the content attributes are
            // Optional, these defaults remain when the content omits an element.
            this.SelectedAsset = string.Empty;
            this.UnSelectedAsset = string.Empty;
            this.PlayerIndexBasedSelectedAsset = new Dictionary<PlayerIndex, string>();
            this.PlayerIndexBasedUnSelectedAsset = new Dictionary<PlayerIndex, string>();

            this.playerSelectedTextures = new Dictionary<PlayerIndex, Texture2D>();
            this.playerUnSelectedTextures = new Dictionary<PlayerIndex, Texture2D>();
        }

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public ButtonEntry()
        {
            // Same defaults as the text constructor, so both paths leave every dictionary non-null
            // for LoadContent and Draw.
            this.SelectedAsset = string.Empty;
            this.UnSelectedAsset = string.Empty;
            this.PlayerIndexBasedSelectedAsset = new Dictionary<PlayerIndex, string>();
            this.PlayerIndexBasedUnSelectedAsset = new Dictionary<PlayerIndex, string>();

            this.playerSelectedTextures = new Dictionary<PlayerIndex, Texture2D>();
            this.playerUnSelectedTextures = new Dictionary<PlayerIndex, Texture2D>();
        }
        #endregion
        #region Event handler

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public override event EventHandler<ButtonEventArgs> OnClicked
        {
            add { onClicked += value; }
            remove { onClicked -= value; }
        }

        [ContentSerializer(Optional = true)]
        public string SelectedAsset
        {
            get { return selectedAssetName; }
            set { selectedAssetName = value; }
        }

        [ContentSerializer(Optional = true)]
        public string UnSelectedAsset
        {
            get { return unselectedAssetName; }
            set { unselectedAssetName = value; }
        }

        [ContentSerializer(Optional = true)]
        public Dictionary<PlayerIndex, string> PlayerIndexBasedSelectedAsset
        {
            get { return playerSelectedAssetName; }
            set { playerSelectedAssetName = value; }
        }

        [ContentSerializer(Optional = true)]
        public Dictionary<PlayerIndex, string> PlayerIndexBasedUnSelectedAsset
        {
            get { return playerUnSelectedAssetName; }
            set { playerUnSelectedAssetName = value; }
        }

        /// <summary>
        /// Register all events
        /// </summary>
        public override void RegisterEvents()
        {
            base.RegisterEvents();
            // The handler is attached to the game-wide input handler, so calls must be paired with
            // UnregisterEvents; each extra RegisterEvents adds another subscription, and the entry
            // then reacts once per subscription.
            DrunkGame.Instance.InputHandler.OnButtonClicked += new EventHandler<ButtonEventArgs>(ButtonEntry_OnButtonClicked);
        }

        /// <summary>
        /// Unregister all events
        /// </summary>
        public override void UnregisterEvents()
        {
            base.UnregisterEvents();
            // A new delegate for the same method on the same instance compares equal, so this
            // removes one subscription added by RegisterEvents.
            DrunkGame.Instance.InputHandler.OnButtonClicked -= new EventHandler<ButtonEventArgs>(ButtonEntry_OnButtonClicked);
        }        
        #endregion

        #region Update and Draw

        /// <summary>
        /// Load the content necessary for this button
        /// </summary>
        /// <param name="content"></param>
        public override void LoadContent(ref ContentManager content)
        {
            // Clearing first matters because the loops below skip keys that are already present;
            // without it, a reload would keep the old textures.
            this.playerSelectedTextures.Clear();
            this.playerUnSelectedTextures.Clear();

            if (!string.IsNullOrEmpty(this.SelectedAsset))
            {
                // Shared textures load from MENU_TEXTURE_PATH, while the per-player ones below
                // load from MENU_ELEMENTS_PATH, so the two kinds of name are relative to different
                // folders.
                this.selectedAsset = content.Load<Texture2D>(DrunkHelper.MENU_TEXTURE_PATH + this.SelectedAsset);
            }

            if (!string.IsNullOrEmpty(this.UnSelectedAsset))
            {
                this.unselectedAsset = content.Load<Texture2D>(DrunkHelper.MENU_TEXTURE_PATH + this.UnSelectedAsset);
            }

            foreach (KeyValuePair<PlayerIndex, string> pair in PlayerIndexBasedSelectedAsset)
            {
                // Dictionary.Add throws on a repeated key, so the check guards it.
                if (!this.playerSelectedTextures.ContainsKey(pair.Key))
                {
                    this.playerSelectedTextures.Add(pair.Key, content.Load<Texture2D>(DrunkHelper.MENU_ELEMENTS_PATH + pair.Value));
                }
            }

            foreach (KeyValuePair<PlayerIndex, string> pair in PlayerIndexBasedUnSelectedAsset)
            {
                if (!this.playerUnSelectedTextures.ContainsKey(pair.Key))
                {
                    this.playerUnSelectedTextures.Add(pair.Key, content.Load<Texture2D>(DrunkHelper.MENU_ELEMENTS_PATH + pair.Value));
                }
            }

            // The entry's size follows the selected texture only; with no selected texture, width
            // and height keep their previous values.
            if (this.selectedAsset != null)
            {
                this.width = this.selectedAsset.Width;
                this.height = this.selectedAsset.Height;
            }

            // The base load runs only after width and height have been taken from the texture.
            base.LoadContent(ref content);
        }

        /// <summary>
        /// Unload the content for this entry
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();

            // The two shared textures belong to the ContentManager, which may hand them to other
            // entries and to the next LoadContent, so they are only let go here; the per-player
            // textures stay in their dictionaries until the next LoadContent clears them.
            this.selectedAsset = null;
            this.unselectedAsset = null;
        }

        /// <summary>
        /// Reads content from the menu/stora
        /// </summary>
        /// <param name="input"></param>
        protected internal override void ReadContent(ref ContentReader input)
        {
            base.ReadContent(ref input);

            // Reads must follow the order the content was written in: base fields, then the two
            // shared names, then the two player maps. The maps read here replace the empty ones
            // made by the constructor.
            this.SelectedAsset = input.ReadString();
            this.UnSelectedAsset = input.ReadString();

            // Read every player Asset
            this.PlayerIndexBasedSelectedAsset = input.ReadObject<Dictionary<PlayerIndex, string>>();
            this.PlayerIndexBasedUnSelectedAsset = input.ReadObject<Dictionary<PlayerIndex, string>>();
        }

        /// <summary>
        /// Draw the button
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(ref GameTime gameTime)
        {
            base.Draw(ref gameTime);

            Texture2D asset;
            Dictionary<PlayerIndex, Texture2D> playerIndexAsset;
            // One test picks both the shared texture and the matching per-player set, so the base
            // image and the overlays always switch together.
            if (this.IsSelected)
            {
                asset = this.selectedAsset;
                playerIndexAsset = this.playerSelectedTextures;
            }
            else
            {
                asset = this.unselectedAsset;
                playerIndexAsset = this.playerUnSelectedTextures;
            }

            // Overlays are drawn when the screen allows several selections or when this state has
            // any per-player texture. Inside the loop, only connected gamepads that have a texture
            // for their index get one.
            if (ParentMenuScreen.AllowMultipleSelections || playerIndexAsset.Count > 0)
            {
                Vector2 origin = Vector2.Zero;
                // Draw player crafted assets if they exist
                foreach (PlayerIndex index in this.selectingPlayer)
                {
                    GamePadState gpstate = GamePad.GetState(index);
                    if (gpstate.IsConnected)
                    {
                        if (playerIndexAsset.ContainsKey(index))
                        {
                            // The origin comes from the shared texture, so both line up at the
                            // same centre; without one, from the overlay itself.
                            Texture2D originAsset = asset ?? playerIndexAsset[index];
                            // Halves use integer division: a 101 by 50 texture gives an origin of
                            // (50, 25). The overlay is therefore centred on Position at the shared
                            // texture's centre.
                            origin = new Vector2(originAsset.Width / 2, originAsset.Height / 2);
                            // Overlays use layer depth 0.085 and the shared texture uses 0.09, so
                            // which one appears on top depends on the sprite batch's sort mode.
                            DrunkGame.Instance.SpriteBatch.Draw(playerIndexAsset[index], this.Position, null, this.Color, 0, origin, this.Scale, SpriteEffects.None, 0.085f);
                        }
                    }
                }
                // selectingPlayer is emptied only in this branch, after the overlays are drawn, so
                // each draw shows only the players added since the previous one.
                this.selectingPlayer.Clear();
            }

            // Draw our Texture
            {
                Vector2 origin = Vector2.Zero;
                // With no texture for the current state nothing more is drawn; base.Draw above has
                // already run.
                if (asset != null)
                {
                    origin = new Vector2(asset.Width / 2, asset.Height / 2);
                    DrunkGame.Instance.SpriteBatch.Draw(asset, this.Position, null, this.Color, 0, origin, this.Scale, SpriteEffects.None, 0.09f);
                }
            }
        }
        #endregion

        #region Methods, Handler
        private void ButtonEntry_OnButtonClicked(object sender, ButtonEventArgs e)
        {
            // Clicks are ignored unless this entry is the selected one and its screen is Active.
            if (this.IsSelected == false || ParentMenuScreen.ScreenState != MenuState.Active)
            {
                return;
            }

            bool canContinue = false;
            // Only players in the parent menu's controlling list may click; presses from any other
            // pad are dropped.
            foreach (PlayerIndex index in ParentMenuScreen.ParentMenu.ControllingPlayerList)
            {
                if (e.PlayerIndex == index)
                {
                    canContinue = true;
                    break;
                }
            }

            if (!canContinue)
            {
                return;
            }

            // Only the first A in the list acts, and other buttons are skipped; the loop ends at A
            // whether or not a handler ran.
            foreach (Buttons button in e.ButtonsList)
            {
                // If this button is currently clicked
                if (button == Buttons.A)
                {
                    // With multiple selections, each player has a recorded entry index, and the
                    // click counts only if this player has one equal to this entry's index. For
                    // example, player Two recorded on index 3 pressing A while this entry is index
                    // 1 does nothing here.
                    if (ParentMenuScreen.AllowMultipleSelections)
                    {
                        if (!ParentMenuScreen.EntrySelectedByPlayerIndex.ContainsKey(e.PlayerIndex))
                            break;

                        int index = ParentMenuScreen.GetMenuEntryIndex(this, true);
                        if (index != ParentMenuScreen.EntrySelectedByPlayerIndex[e.PlayerIndex])
                        {
                            break;
                        }
                    }

                    if (this.onClicked != null)
                    {
                        // The entry is deselected before the handlers run, and only when at least
                        // one handler is attached.
                        this.IsSelected = false;

                        // Check if the Guide is in trial mode then disable the entry if selected
                        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode || !DisabledInTrialMode)
                        {
                            // Handlers run unless the game is in trial mode and this entry is
                            // disabled in trial mode; in that case the player who pressed A gets
                            // the trial-mode message box instead.
                            this.onClicked(this, e);
                        }
                        else
                        {
                            DrunkHelper.MsgBox(MenuScreen.DisabledInTrialModeText, e.PlayerIndex);
                        }
                    }
                    break;
                }
            }
        }
        #endregion
    }
}
