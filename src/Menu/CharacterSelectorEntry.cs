/*
 * A menu entry that shows one character's portrait and records whether that character is unlocked.
 * ReadContent fills the character name, the linked sprite name, the player index and the sprite
 * effects. LoadContent builds and places a Character2D from the game's loaded characters and the
 * progress lock table, then raises OnCharacterChanged. Update and Draw forward to the portrait.
 * UpdateLinkedObject points a background sprite in another game state at this character, or at a
 * question mark when the character is locked.
 */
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
using DrunkLib.Graphics2D;

namespace DrunkLib.Menu
{
    public sealed class CharacterSelectorEntry : MenuEntry
    {
        #region Fields
        /// <summary>
        /// Portrait shown by this entry; it is null until LoadContent finds a CharacterName, and
        /// Update, Draw and UnloadContent skip it while it is null.
        /// </summary>
        Character2D profile;

        EventHandler<EventArgs> onCharacterChanged = null;

        string characterName;
        /// <summary>
        /// Name of the background sprite that UpdateLinkedObject retargets.
        /// </summary>
        string linkedTo;
        PlayerIndex playerIndex;
        bool selectable;
        bool selected;
        SpriteEffects effects;
        #endregion

        #region Initialization
        public CharacterSelectorEntry()
        {
            this.CharacterName = string.Empty;
            this.profile = null;
            this.Selectable = false;
            this.Effects = SpriteEffects.None;
            this.PlayerIndex = PlayerIndex.One;
            this.LinkedTo = string.Empty;
            this.onCharacterChanged = null;
            this.Selected = false;
        }
        #endregion

        #region Event handler
        public event EventHandler<EventArgs> OnCharacterChanged
        {
            add { onCharacterChanged += value; }
            remove { onCharacterChanged -= value; }
        }
        #endregion

        #region Properties
        public string CharacterName
        {
            set { this.characterName = value; }
            get { return this.characterName; }
        }

        [ContentSerializer(Optional = true)]
        public string LinkedTo
        {
            set { this.linkedTo = value; }
            get { return this.linkedTo; }
        }

        public PlayerIndex PlayerIndex
        {
            set { this.playerIndex = value; }
            get { return this.playerIndex; }
        }

        [ContentSerializerIgnore]
        public bool Selectable
        {
            set { this.selectable = value; }
            get { return this.selectable; }
        }

        [ContentSerializerIgnore]
        public bool Selected
        {
            set { this.selected = value; }
            get { return this.selected; }
        }

        [ContentSerializer(Optional = true)]
        public SpriteEffects Effects
        {
            set { this.effects = value; }
            get { return this.effects; }
        }
        #endregion

        #region Update and Draw
        public override void LoadContent(ref ContentManager content)
        {
            base.LoadContent(ref content);
            // An empty name leaves profile unchanged and raises no OnCharacterChanged.
            if (string.IsNullOrEmpty(this.CharacterName))
            {
                return;
            }

            this.profile = new Character2D(DrunkGame.Instance.LoadedCharacters[this.CharacterName]);
            this.profile.LoadContent(ref content);
            // Selectable is the inverse of this name's locked flag. A locked character is drawn in
            // black, and UpdateLinkedObject shows the question-mark asset for it.
            this.Selectable = !DrunkGame.Instance.GenericProgress.locked[this.CharacterName];

            if (!this.Selectable)
            {
                this.profile.DefaultColor = Color.Black;
            }

            // Position is copied only here, so moving the entry later does not move the portrait
            // until the next LoadContent.
            this.profile.Position = this.Position;
            this.profile.Scale = new Vector2(0.9f, 0.9f);
            this.profile.Effects = this.Effects;
            this.profile.LayerDepth = 0.19f;

            this.profile.UpdateParams();

            // Listeners are notified after each load that has a name, with null event args.
            if (this.onCharacterChanged != null)
                this.onCharacterChanged(this, null);
        }

        public override void UnloadContent()
        {
            base.UnloadContent();

            if (this.profile != null)
            {
                this.profile.UnloadContent();
            }
        }

        protected internal override void ReadContent(ref ContentReader input)
        {
            base.ReadContent(ref input);

            this.CharacterName = input.ReadString();
            this.LinkedTo = input.ReadString();
            // These four reads must keep this order, after the base fields.
            this.PlayerIndex = input.ReadObject<PlayerIndex>();
            this.Effects = input.ReadObject<SpriteEffects>();
        }

        public override void Update(bool isSelected, List<PlayerIndex> SelectingPlayers, ref GameTime gameTime)
        {
            base.Update(isSelected, SelectingPlayers, ref gameTime);

            if (profile != null)
                profile.Update(ref gameTime);
        }

        public override void Draw(ref GameTime gameTime)
        {
            base.Draw(ref gameTime);

            if (this.profile != null)
            {
                this.profile.Draw(ref gameTime);
            }
        }

        public void UpdateLinkedObject(string GameStateName)
        {
            // GameStateName selects a state through the game's state manager. The sprite found by
            // LinkedTo gets a new asset name and is reloaded at once with the game's shared
            // ContentManager.
            BackgroundSprite sprite = DrunkGame.Instance.DrunkGameStateManager.GetState(GameStateName).GetBackgroundSprite(this.linkedTo);

            if (this.Selectable)
            {
                sprite.AssetName = this.CharacterName;
            }
            else
            {
                sprite.AssetName = "QuestionMark";
            }

            ContentManager content = DrunkGame.Instance.Content;
            sprite.LoadContent(ref content);
        }
        #endregion
    }
}
