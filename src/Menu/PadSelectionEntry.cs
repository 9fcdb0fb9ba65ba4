/*
 * Runs a menu entry that assigns gamepads to a left or right side. Each of the four pads starts in
 * the center column. A stick flick moves a pad onto a side or back to the center, and pressing A
 * on a pad that sits on a side confirms that side. Update drops disconnected pads, runs a delay
 * once both sides are confirmed, then builds a "Screen SwitchTo" script listing the chosen
 * players, left side first. It hands that script to the next screen and sets up that screen's
 * buttons and character selectors. LoadContent must run before Update and Draw, because it loads
 * the textures and adds the four position entries both of them read by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DrunkLib.Core;
using DrunkLib.Input;

namespace DrunkLib.Menu
{
    /// <summary>
    /// Handles the selection of pads within the game to tell how many players will be playing and they 
    /// will all appear on the character selection screen
    /// </summary>
    public class PadSelectionEntry : MenuEntry
    {
        /// <summary>
        /// Drawn in place of a pad's numbered texture when that pad is not connected or is not a
        /// standard gamepad.
        /// </summary>
        private Texture2D padUnselectedTexture;

        /// <summary>
        /// Numbered textures, one per player index, loaded from SelectablePadAssetNamePrefix
        /// followed by 1 to 4.
        /// </summary>
        private Texture2D padSelectable1Texture;
        private Texture2D padSelectable2Texture;

        private Texture2D padSelectable3Texture;
        private Texture2D padSelectable4Texture;

        /// <summary>
        /// Replaces the texture of every pad on a side once that side has been confirmed with A.
        /// </summary>
        private Texture2D padReadyTexture;

        /// <summary>
        /// Where each of PlayerIndex One to Four currently sits; LoadContent adds all four as
        /// Center.
        /// </summary>
        private Dictionary<PlayerIndex, PadPosition> padsPositions;
        /// <summary>
        /// Players placed on a side, valued 0 for left and 1 for right. The value is used only by
        /// Sort, to put left-side players first in the switch script.
        /// </summary>
        private Dictionary<PlayerIndex, ushort> selectedPlayers;

        /// <summary>
        /// Pads currently on each side, checked against MaxPadsPerSide before another pad may join
        /// that side.
        /// </summary>
        private int numLeftDevices;
        private int numRightDevices;

        /// <summary>
        /// Set when any pad on that side presses A, and cleared when a pad leaves that side. Both
        /// being set starts the countdown.
        /// </summary>
        private bool demandSwitchToLeftSide;
        private bool demandSwitchToRightSide;

        /// <summary>
        /// ready becomes true once timer, which accumulates milliseconds, reaches
        /// NextScreenDelayTime. It is cleared in the same Update that performs the switch.
        /// </summary>
        private bool ready;
        private float timer;

        /// <summary>
        /// Initializes a new instance of the PadSelectionEntry class
        /// </summary>
        public PadSelectionEntry()
        {
            // One pad per side unless content sets otherwise.
            this.MaxPadsPerSide = 1;
            this.PadsOffset = 0;
            this.numLeftDevices = 0;
            this.numRightDevices = 0;
            this.NextScreenDelayTime = 0f;

            // LoadContent builds asset paths from whatever these hold, so content must fill them
            // before it runs.
            this.SelectablePadAssetNamePrefix = string.Empty;
            this.UnsectablePadAssetName = string.Empty;
            this.PadReadyAssetName = string.Empty;
            this.NextScreenOnBothSelected = string.Empty;

            this.padUnselectedTexture = null;
            this.padSelectable1Texture = null;
            this.padSelectable2Texture = null;
            this.padSelectable3Texture = null;
            this.padSelectable4Texture = null;
            this.padReadyTexture = null;

            this.padsPositions = new Dictionary<PlayerIndex, PadPosition>();
            this.selectedPlayers = new Dictionary<PlayerIndex, ushort>();
            this.demandSwitchToLeftSide = false;
            this.demandSwitchToRightSide = false;

            this.ready = false;

            this.timer = 0f;
        }

        /// <summary>
        /// Initializes a new instance of the PadSelectionEntry class
        /// </summary>
        /// <param name="text">Text string for the screen</param>
        public PadSelectionEntry(string text)
            : base(text)
        {
            // Same defaults as the parameterless constructor.
            this.MaxPadsPerSide = 1;
            this.PadsOffset = 0;
            this.numLeftDevices = 0;
            this.numRightDevices = 0;
            this.NextScreenDelayTime = 0f;

            this.SelectablePadAssetNamePrefix = string.Empty;
            this.UnsectablePadAssetName = string.Empty;
            this.PadReadyAssetName = string.Empty;
            this.NextScreenOnBothSelected = string.Empty;

            this.padUnselectedTexture = null;
            this.padSelectable1Texture = null;
            this.padSelectable2Texture = null;
            this.padSelectable3Texture = null;
            this.padSelectable4Texture = null;
            this.padReadyTexture = null;

            this.padsPositions = new Dictionary<PlayerIndex, PadPosition>();
            this.selectedPlayers = new Dictionary<PlayerIndex, ushort>();
            this.demandSwitchToLeftSide = false;
            this.demandSwitchToRightSide = false;

            this.ready = false;

            this.timer = 0f;
        }

        #region Parameters
        /// <summary>
        /// Gets/Sets the maximum number of pads authorized per side
        /// </summary>
        [ContentSerializer(Optional = true)]
        public ushort MaxPadsPerSide
        {
            get;
            set;
        }

        /// <summary>
        /// The vertical offset between the different element on the selection screen
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int PadsOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the asset name prefix of the unselected pad textures
        /// (They will append the number between 1 and 4 so the expected texture name is PadSelectablexTexture where x is between 1 and 4 
        /// and corresponds to the order of the render)
        /// </summary>
        public string SelectablePadAssetNamePrefix
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the asset name of the ready texture
        /// </summary>
        public string PadReadyAssetName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the asset name of the unsectable pad texture (aka: device is not a xpad)
        /// </summary>
        public string UnsectablePadAssetName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the name of the next screen to switch to when both sides are ready
        /// </summary>
        public string NextScreenOnBothSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the time to wait before jumping to the next screen
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float NextScreenDelayTime
        {
            get;
            set;
        }
        #endregion

        #region Content Handling
        /// <summary>
        /// Reads contents from the stream
        /// </summary>
        /// <param name="input">The stream from which to read content from</param>
        protected internal override void ReadContent(ref ContentReader input)
        {
            base.ReadContent(ref input);

            // Fields are read in the exact order they were written to the content stream;
            // reordering either side misreads every later value.
            this.MaxPadsPerSide = input.ReadUInt16();
            this.PadsOffset = input.ReadInt32();
            this.SelectablePadAssetNamePrefix = input.ReadString();
            this.PadReadyAssetName = input.ReadString();
            this.UnsectablePadAssetName = input.ReadString();
            this.NextScreenOnBothSelected = input.ReadString();
            // Update compares this against accumulated elapsed milliseconds, so the delay is in
            // milliseconds.
            this.NextScreenDelayTime = input.ReadSingle();
        }

        /// <summary>
        /// Loads contents of the menu entry
        /// </summary>
        public override void LoadContent(ref ContentManager content)
        {
            // All asset names are relative to Textures/Menu.
            this.padUnselectedTexture = content.Load<Texture2D>("Textures/Menu/" + this.UnsectablePadAssetName);
            this.padReadyTexture = content.Load<Texture2D>("Textures/Menu/" + this.PadReadyAssetName);

            // Runs once per player index. For example, with prefix "Pad", i = 2 loads
            // "Textures/Menu/Pad3" into padSelectable3Texture.
            for (ushort i = 0; i < 4; i++)
            {
                string assetName = "Textures/Menu/" + this.SelectablePadAssetNamePrefix + (i + 1);
                switch (i)
                {
                    case 0:
                        this.padSelectable1Texture = content.Load<Texture2D>(assetName);
                        break;
                    case 1:
                        this.padSelectable2Texture = content.Load<Texture2D>(assetName);
                        break;
                    case 2:
                        this.padSelectable3Texture = content.Load<Texture2D>(assetName);
                        break;
                    case 3:
                        this.padSelectable4Texture = content.Load<Texture2D>(assetName);
                        break;
                }

                // Every load puts each pad back in the center. The indexer is used when the key
                // already exists, so a second load does not throw on Add.
                if (this.padsPositions.ContainsKey((PlayerIndex)i))
                    this.padsPositions[(PlayerIndex)i] = PadPosition.Center;
                else
                    this.padsPositions.Add((PlayerIndex)i, PadPosition.Center);
                // Side counts, confirmations and the selected set are cleared along with the
                // positions, so the entry starts from an empty selection.
                this.numLeftDevices = 0;
                this.numRightDevices = 0;
                this.ready = false;
                this.demandSwitchToLeftSide = false;
                this.demandSwitchToRightSide = false;
                this.selectedPlayers.Clear();
            }

            base.LoadContent(ref content);
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Update the logic of the menu entry
        /// </summary>
        /// <param name="isSelected">True if entry is selected</param>
        /// <param name="gameTime">The gameTime object</param>
        public override void Update(bool isSelected, List<PlayerIndex> SelectingPlayers, ref GameTime gameTime)
        {
            base.Update(isSelected, SelectingPlayers, ref gameTime);

            // justify that every connected pad is on the current side or else deconnect it
            for (int i = 0; i < this.padsPositions.Count; i++)
            {
                // A pad counts only when it is connected and reports the standard gamepad type;
                // other device types cannot join a side.
                bool isConnected = (GamePad.GetState((PlayerIndex)i).IsConnected
                    && GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad);

                // A side pad that disconnects leaves its side as if pushed back to the center: the
                // side's count, its selectedPlayers entry and the side's confirmation go.
                if (this.padsPositions[(PlayerIndex)i] != PadPosition.Center
                    && !isConnected)
                {
                    // Lowering the count gives the side room again for another pad.
                    if (this.padsPositions[(PlayerIndex)i] == PadPosition.Left)
                    {
                        this.numLeftDevices--;
                        this.demandSwitchToLeftSide = false;
                    }
                    else
                    {
                        this.numRightDevices--;
                        this.demandSwitchToRightSide = false;
                    }
                    this.selectedPlayers.Remove((PlayerIndex)i);
                    // The pad is returned to the center so that the A and stick handling below
                    // treat it as unplaced if it reconnects.
                    this.padsPositions[(PlayerIndex)i] = PadPosition.Center;
                }
            }

            // if all pads for both sides are ready then demand a next screen switch with a given delay
            if (this.demandSwitchToLeftSide && this.demandSwitchToRightSide
                && !this.ready)
            {
                // For example, with NextScreenDelayTime 1500 at about 16.7 ms per frame, the
                // switch happens after roughly 90 consecutive frames with both sides confirmed.
                this.timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (this.timer >= this.NextScreenDelayTime)
                {
                    this.ready = true;
                    // Resetting here means a later round counts from zero again.
                    this.timer = 0f;
                }
            }
            else
            {
                // A side that leaves during the countdown restarts it from the full delay.
                this.timer = 0f;
            }
            // The flags are cleared first so the switch runs only once. Positions and side counts
            // are left as they are until LoadContent resets them.
            if (this.ready)
            {
                this.ready = false;
                this.demandSwitchToLeftSide = false;
                this.demandSwitchToRightSide = false;

                Script script = new Script();
                script.EventName = "Screen";
                script.Action = "SwitchTo";
                // Parameters are "False;" followed by each selected player's index and a
                // semicolon; the final semicolon is then replaced with a period. For example, Two
                // on the left and One on the right give "False;Two;One.".
                script.AdditionalActionParams = "False;";

                List<KeyValuePair<PlayerIndex, ushort>> list = new List<KeyValuePair<PlayerIndex, ushort>>(this.selectedPlayers);
                // Sort orders only by side value, so left-side players come before right-side
                // players. List.Sort is not stable, so the order among pads on the same side is
                // not fixed.
                list.Sort(Sort);
                foreach (var each in list)
                    script.AdditionalActionParams += each.Key.ToString() + ";";
                script.AdditionalActionParams = script.AdditionalActionParams.Remove(script.AdditionalActionParams.Length - 1, 1) + ".";

                // Clear previous screen for the character selection
                var selectionScreen = this.ParentMenuScreen.ParentMenu.GetScreen(this.NextScreenOnBothSelected);
                // Any earlier SwitchTo script on the target screen is removed, so only the current
                // player list is kept.
                selectionScreen.RemoveScript("Screen", "SwitchTo");
                // add the number of players on to know how many buttons will be assigned to a given player index 
                selectionScreen.ScriptList.Add(script);
                // The code after the switch configures whichever screen is now active, and returns
                // if there is none.
                this.ParentMenuScreen.ParentMenu.ChangeActiveMenuScreen(this.NextScreenOnBothSelected, true);
                
                if (this.ParentMenuScreen.ParentMenu.GetActiveScreen() == null)
                    return;

                // Set the selecting players for each button
                foreach (var entry in this.ParentMenuScreen.ParentMenu.GetActiveScreen().MenuEntries)
                {
                    var buttonEntry = entry as ButtonEntry;
                    if (buttonEntry != null)
                    {
                        // Each button's per-player highlight asset is rebuilt: left-side players
                        // get the left highlight and right-side players the right one. The button
                        // is reloaded from the game's shared ContentManager after each player is
                        // added.
                        buttonEntry.PlayerIndexBasedSelectedAsset.Clear();
                        ContentManager localContent = DrunkGame.Instance.Content;
                        foreach (PlayerIndex selectingPlayer in this.selectedPlayers.Keys)
                        {
                            if (this.padsPositions[selectingPlayer] == PadPosition.Left)
                            {
                                buttonEntry.PlayerIndexBasedSelectedAsset.Add(selectingPlayer,
                                    "Menu/ButtonSelectedLeft");
                            }
                            if (this.padsPositions[selectingPlayer] == PadPosition.Right)
                            {
                                buttonEntry.PlayerIndexBasedSelectedAsset.Add(selectingPlayer,
                                    "Menu/ButtonSelectedRight");
                            }
                            
                            buttonEntry.LoadContent(ref localContent);
                        }
                    }
                    // A character selector whose name contains "leftSide" or "rightSide" is bound
                    // to a player on that side. With more than one pad on a side, the last one
                    // enumerated wins.
                    var characterSelector = entry as CharacterSelectorEntry;
                    if (characterSelector != null)
                    {
                        foreach (PlayerIndex selectingPlayer in this.selectedPlayers.Keys)
                        {
                            if (this.padsPositions[selectingPlayer] == PadPosition.Left
                                && characterSelector.Name.Contains("leftSide"))
                            {
                                characterSelector.PlayerIndex = selectingPlayer;
                            }
                            if (this.padsPositions[selectingPlayer] == PadPosition.Right
                                && characterSelector.Name.Contains("rightSide"))
                            {
                                characterSelector.PlayerIndex = selectingPlayer;
                            }
                        }
                    }
                }

                // No input is read in the frame in which the switch happens.
                return;
            }

            #region Input handling (Move assets according to input)
            // Every handled stick move returns at once, so at most one pad moves per frame and
            // pads with higher indices are not checked in that frame. A presses handled before
            // that point still apply.
            for (int i = 0; i < 4; i++)
            {
                bool isConnected = GamePad.GetState((PlayerIndex)i).IsConnected
                    && GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad;

                if (DrunkGame.Instance.InputHandler.isClicked(Buttons.LeftThumbstickLeft, (PlayerIndex)i))
                {
                    if (isConnected)
                    {
                        // Flicking left from the right side only returns the pad to the center; a
                        // second flick is needed to reach the left side.
                        if (this.padsPositions[(PlayerIndex)i] == PadPosition.Right)
                        {
                            this.padsPositions[(PlayerIndex)i] = PadPosition.Center;
                            this.numRightDevices--;
                            this.selectedPlayers.Remove((PlayerIndex)i);
                            DrunkGame.Instance.SoundManager.PlaySFX("Menu/PadNavigation");

                            this.demandSwitchToRightSide = false;

                            return;
                        }
                        // check for game restriction (maxPadsperSide)/(onlyIfAvailable)
                        if (this.numLeftDevices == this.MaxPadsPerSide)
                        {
                            // A full left side ignores the move and also ends input handling for
                            // this frame.
                            return;
                        }

                        // The pad joins the left side with side value 0, which Sort places first.
                        this.padsPositions[(PlayerIndex)i] = PadPosition.Left;
                        this.selectedPlayers.Add((PlayerIndex)i, 0);
                        this.numLeftDevices++;
                        DrunkGame.Instance.SoundManager.PlaySFX("Menu/PadNavigation");
                        return;
                    }
                }
                if (DrunkGame.Instance.InputHandler.isClicked(Buttons.LeftThumbstickRight, (PlayerIndex)i))
                {
                    if (isConnected)
                    {
                        // Mirror of the left move: from the left side the pad returns to the
                        // center, and the left confirmation is withdrawn.
                        if (this.padsPositions[(PlayerIndex)i] == PadPosition.Left)
                        {
                            this.padsPositions[(PlayerIndex)i] = PadPosition.Center;
                            this.numLeftDevices--;
                            this.selectedPlayers.Remove((PlayerIndex)i);
                            DrunkGame.Instance.SoundManager.PlaySFX("Menu/PadNavigation");

                            this.demandSwitchToLeftSide = false;

                            return;
                        }
                        // check for game restriction (maxPadsperSide)/(onlyIfAvailable)
                        if (this.numRightDevices == this.MaxPadsPerSide)
                        {
                            // A full right side ignores the move and also ends input handling for
                            // this frame.
                            return;
                        }

                        // The pad joins the right side with side value 1.
                        this.padsPositions[(PlayerIndex)i] = PadPosition.Right;
                        this.numRightDevices++;
                        this.selectedPlayers.Add((PlayerIndex)i, 1);
                        DrunkGame.Instance.SoundManager.PlaySFX("Menu/PadNavigation");
                        return;
                    }
                }
                if (DrunkGame.Instance.InputHandler.isClicked(Buttons.A, (PlayerIndex)i))
                {
                    // Pads in the center or not connected cannot confirm. A single pad on a side
                    // confirms the whole side.
                    if (isConnected && this.padsPositions[(PlayerIndex)i] != PadPosition.Center)
                    {
                        if (this.padsPositions[(PlayerIndex)i] == PadPosition.Left)
                            this.demandSwitchToLeftSide = true;
                        else
                            this.demandSwitchToRightSide = true;

                        DrunkGame.Instance.SoundManager.PlaySFX("Menu/MenuSelect");
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Draws contents of the menu entry
        /// </summary>
        public override void Draw(ref GameTime gameTime)
        {
            Vector2 position;
            Viewport viewport = DrunkGame.Instance.GraphicsDevice.Viewport;
            // The center column is computed from the first numbered texture's width, so all pad
            // textures are expected to share its size.
            position = new Vector2((viewport.Width / 2) - (this.padSelectable1Texture.Width / 2), 0);

            for (ushort i = 0; i < 4; i++)
            {
                position.X = DrunkGame.Instance.GraphicsDevice.Viewport.Width / 2 - this.padSelectable1Texture.Width / 2;
                // Y grows before each draw, so even the first pad sits one step below the top. For
                // example, texture height 100 and PadsOffset 20 give Y = 120, 240, 360 and 480.
                position.Y += this.padSelectable1Texture.Height + this.PadsOffset;
                // Pads on a side are shifted 300 pixels left or right of the center column.
                if (this.padsPositions[(PlayerIndex)i] == PadPosition.Left)
                    position.X -= 300;
                if (this.padsPositions[(PlayerIndex)i] == PadPosition.Right)
                    position.X += 300;

                Texture2D texture = null;
                switch (i)
                {
                    case 0:
                        texture = this.padSelectable1Texture;
                        break;
                    case 1:
                        texture = this.padSelectable2Texture;
                        break;
                    case 2:
                        texture = this.padSelectable3Texture;
                        break;
                    case 3:
                        texture = this.padSelectable4Texture;
                        break;
                }
                // Texture priority: ready overrides unselectable, which overrides the numbered
                // texture.
                if (!(GamePad.GetState((PlayerIndex)i).IsConnected
                    && GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad))
                    texture = this.padUnselectedTexture;
                if (this.padsPositions[(PlayerIndex)i] == PadPosition.Left && this.demandSwitchToLeftSide)
                    texture = this.padReadyTexture;
                if (this.padsPositions[(PlayerIndex)i] == PadPosition.Right && this.demandSwitchToRightSide)
                    texture = this.padReadyTexture;

                // Drawn at layer depth 0.085 with no tint, rotation or scaling.
                DrunkGame.Instance.SpriteBatch.Draw(texture, position, null, Color.White, 0.0f, Vector2.Zero,
                    1.0f, SpriteEffects.None, 0.085f);
            }

            base.Draw(ref gameTime);
        }
        #endregion

        /// <summary>
        /// Comparison passed to List.Sort over selectedPlayers entries; it orders by side value
        /// alone and ignores the player index.
        /// </summary>
        private static int Sort(KeyValuePair<PlayerIndex, ushort> pair1, KeyValuePair<PlayerIndex, ushort> pair2)
        {
            return pair1.Value.CompareTo(pair2.Value);
        }
    }
}
