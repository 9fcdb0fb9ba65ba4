/*
 * Holds a short value shown between two arrows and edited with a gamepad. Pressing A while the
 * entry is selected enters edit mode, which detaches the parent screen's own button and selection
 * handlers. In edit mode stick presses change the value by Step and D-pad presses by 1; B restores
 * those handlers and the screen's look. Every Value assignment is clamped to MinValue..MaxValue,
 * recentres the number between the arrows once the arrow texture exists, and may raise
 * OnValueChanged. LoadContent lays out both arrows and the number from SpinPosX and the width of
 * the MaxValue text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrunkLib.Core;
using DrunkLib.Input;

namespace DrunkLib.Menu
{
    /// <summary>
    /// Represents a spinbox inside of a screen
    /// </summary>
    public sealed class SpinBoxEntry : MenuEntry
    {
        /// <summary>
        /// Backing store for Value; it stays within MinValue..MaxValue whenever it is set through
        /// Value.
        /// </summary>
        short _value;
        Vector2 leftArrowPosition;
        Vector2 rightArrowPosition;
        Vector2 value_position;
        Texture2D arrowTexture;
        /// <summary>
        /// The parent screen's selected color, saved on entering edit mode and restored on leaving
        /// it.
        /// </summary>
        Color initialTextColor;
        /// <summary>
        /// True between an A press and a B press; only then do stick and D-pad presses change the
        /// value.
        /// </summary>
        bool isEditing;
        /// <summary>
        /// Remembers whether this entry switched the screen's pulsing off, so B turns it back on
        /// only in that case.
        /// </summary>
        bool wasPulsating;
        /// <summary>
        /// Left edge of the left arrow, exposed as SpinPosX.
        /// </summary>
        float arrowPosX;
        string elementAssetName;
        short minValue;
        short maxValue;
        short step;
        bool emitValueChangedEvent;

        /// <summary>
        /// Initializes a new instance of the SpinBoxEntruy class
        /// </summary>
        public SpinBoxEntry()
        {
            // Written to the field directly, so construction neither clamps nor raises
            // OnValueChanged.
            _value = 0;
            this.Step = 1;
            this.MinValue = 0;
            this.MaxValue = 100;
            this.SpinPosX = 0f;
            this.ElementAssetName = string.Empty;

            arrowTexture = null;

            this.isEditing = false;
            this.wasPulsating = false;

            leftArrowPosition = Vector2.Zero;
            rightArrowPosition = Vector2.Zero;
            value_position = Vector2.Zero;

            // Events fire by default; callers set EmitValueChangedEvent to false to change Value
            // silently.
            this.EmitValueChangedEvent = true;
        }

        /// <summary>
        /// Event that is emitted when the value has been changed
        /// </summary>
        public event EventHandler<ValueEventArgs> OnValueChanged;

        #region Parameters
        /// <summary>
        /// Gets/Sets the X position of the spinbox
        /// NB: If SpinBox has an alignment that is centered then this value will be 
        /// overlapped by the alignment process
        /// </summary>
        public float SpinPosX
        {
            get
            {
                return this.arrowPosX;
            }
            set
            {
                this.arrowPosX = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the element to display as each arrow
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string ElementAssetName
        {
            get
            {
                return this.elementAssetName;
            }
            set
            {
                this.elementAssetName = value;
            }
        }

        /// <summary>
        /// Gets/Sets the minimum value of the spin
        /// </summary>
        [ContentSerializer(Optional = true)]
        public short MinValue
        {
            get
            {
                return this.minValue;
            }
            set
            {
                this.minValue = value;
            }
        }

        /// <summary>
        /// Gets/Sets the maximum value of the spin
        /// </summary>
        [ContentSerializer(Optional = true)]
        public short MaxValue
        {
            get
            {
                return this.maxValue;
            }
            set
            {
                this.maxValue = value;
            }
        }

        /// <summary>
        /// Gets/Sets the step of each increment/decrement
        /// </summary>
        [ContentSerializer(Optional = true)]
        public short Step
        {
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }

        /// <summary>
        /// Gets/Sets whether the spin should emit an event when the value changed
        /// </summary>
        [ContentSerializerIgnore]
        public bool EmitValueChangedEvent
        {
            get
            {
                return this.emitValueChangedEvent;
            }
            set
            {
                this.emitValueChangedEvent = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the spin
        /// </summary>
        [ContentSerializer(Optional = true)]
        public short Value
        {
            get
            {
                return _value;
            }
            set
            {
                // The value is clamped as a float and converted back to short. For example, with
                // MinValue 0, MaxValue 100 and Step 10, adding Step to 95 asks for 105 and stores
                // 100.
                _value = Convert.ToInt16(MathHelper.Clamp(Convert.ToSingle(value), Convert.ToSingle(this.MinValue), Convert.ToSingle(this.MaxValue)));
                // The number is centred in a slot sized for the MaxValue text. For example, if
                // "100" is 30 px wide and "5" is 10 px wide, the number starts 10 + 5 = 15 px
                // after the left arrow's right edge.
                if (arrowTexture != null)
                    value_position = new Vector2(this.leftArrowPosition.X + this.arrowTexture.Width + (ParentMenuScreen.Font.MeasureString(this.MaxValue.ToString()).X - ParentMenuScreen.Font.MeasureString(this.Value.ToString()).X) / 2.0f + 5.0f, this.leftArrowPosition.Y - this.height / 2f);
                // The sound plays only when the event is raised, so silent updates make no sound.
                if (this.OnValueChanged != null && this.EmitValueChangedEvent)
                {
                    ValueEventArgs args = new ValueEventArgs();
                    args.Value = Convert.ToSingle(_value);
                    this.OnValueChanged(this, args);

                    DrunkGame.Instance.SoundManager.PlaySFX("Menu/ValueSpin");
                }
            }
        }
        #endregion

        #region Input Handling
        /// <summary>
        /// Attempt to register to element events
        /// </summary>
        public override void RegisterEvents()
        {
            base.RegisterEvents();
            // Paired with UnregisterEvents; subscribing twice would run OnButtonClicked twice for
            // each press.
            DrunkGame.Instance.InputHandler.OnButtonClicked += OnButtonClicked;
        }

        /// <summary>
        /// Attempt to unregister to element events
        /// </summary>
        public override void UnregisterEvents()
        {
            base.UnregisterEvents();
            DrunkGame.Instance.InputHandler.OnButtonClicked -= OnButtonClicked;
        }

        private void OnButtonClicked(object sender, ButtonEventArgs e)
        {
            // Presses are ignored unless this entry is selected and they come from a player in the
            // parent menu's controlling list.
            if (!this.IsSelected)
                return;

            bool found = false;
            foreach (var playerIndex in this.ParentMenuScreen.ParentMenu.ControllingPlayerList)
            {
                if (e.PlayerIndex == playerIndex)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
                return;

            // Only the first button in the list that matches a case is handled; the method returns
            // right after it.
            foreach (var buttons in e.ButtonsList)
            {
                if (buttons == Buttons.A && !this.isEditing)
                {
                    // Entering edit mode switches pulsing off and remembers it, then saves the
                    // selected color and replaces it with blue.
                    this.isEditing = true;
                    DrunkGame.Instance.SoundManager.PlaySFX("Menu/MenuSelect");
                        
                    if (ParentMenuScreen.Pulsate)
                    {
                        wasPulsating = true;
                        ParentMenuScreen.Pulsate = false;
                    }
                    initialTextColor = ParentMenuScreen.SelectedColor;
                    ParentMenuScreen.SelectedColor = Color.Blue;
                    // Detaching these keeps stick presses from moving the selection to another
                    // entry while the value is edited. The B branch reattaches them, so the two
                    // branches must stay paired.
                    DrunkGame.Instance.InputHandler.OnButtonClicked -= ParentMenuScreen.OnButtonClicked;
                    ParentMenuScreen.OnSelectedEntryChanged -= ParentMenuScreen.OnEntryChanged;

                    return;
                }
                if (buttons == Buttons.B && isEditing)
                {
                    this.isEditing = false;
                    DrunkGame.Instance.SoundManager.PlaySFX("Menu/MenuBacktoStart");
                            
                    // Pulsing is restored only if this entry was the one that switched it off.
                    if (wasPulsating)
                    {
                        ParentMenuScreen.Pulsate = true;
                        wasPulsating = false;
                    }
                    ParentMenuScreen.SelectedColor = initialTextColor;
                    DrunkGame.Instance.InputHandler.OnButtonClicked += ParentMenuScreen.OnButtonClicked;
                    ParentMenuScreen.OnSelectedEntryChanged += ParentMenuScreen.OnEntryChanged;

                    return;
                }
                if (buttons == Buttons.LeftThumbstickLeft && isEditing)
                {
                    // Goes through the Value setter, so the result is clamped and the event may
                    // fire.
                    this.Value -= this.Step;
                    return;
                }
                if (buttons == Buttons.LeftThumbstickRight && isEditing)
                {
                    this.Value += this.Step;
                    return;
                }
                // D-pad presses move by exactly 1, whatever Step is.
                if (buttons == Buttons.DPadLeft && isEditing)
                {
                    this.Value -= 1;
                    return;
                }
                if (buttons == Buttons.DPadRight && isEditing)
                {
                    this.Value += 1;
                    return;
                }
            }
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

            // Read in the stream's order. Value comes after MinValue and MaxValue so that its
            // clamp uses the loaded range.
            this.SpinPosX = input.ReadSingle();
            this.ElementAssetName = input.ReadString();
            this.MinValue = input.ReadInt16();
            this.MaxValue = input.ReadInt16();
            this.Step = input.ReadInt16();
            this.Value = input.ReadInt16();
        }

        /// <summary>
        /// Loads contents of the menu entry
        /// </summary>
        public override void LoadContent(ref ContentManager content)
        {
            base.LoadContent(ref content);

            // Without an asset name no arrow texture is loaded, and the entry draws only its base
            // content.
            if(!string.IsNullOrEmpty(this.elementAssetName))
                arrowTexture = content.Load<Texture2D>("Textures/Menu/"+this.elementAssetName);

            if (this.arrowTexture == null)
                return;

            // The left arrow is vertically centred on the entry's Y position.
            leftArrowPosition = new Vector2(this.arrowPosX, this.Position.Y - (this.arrowTexture.Height / 2));
            // The right arrow sits after the left arrow, the MaxValue text width and 10 px,
            // leaving a 5 px margin on each side of the widest number.
            rightArrowPosition = new Vector2(leftArrowPosition.X + this.arrowTexture.Width + 
                (ParentMenuScreen.Font.MeasureString(this.MaxValue.ToString()).X)
                + 10, leftArrowPosition.Y);
            // Same formula as in the Value setter, computed here because the arrow texture now
            // exists.
            value_position = new Vector2(this.leftArrowPosition.X + this.arrowTexture.Width 
                + (ParentMenuScreen.Font.MeasureString(this.MaxValue.ToString()).X - ParentMenuScreen.Font.MeasureString(this.Value.ToString()).X) / 2.0f + 5.0f, this.leftArrowPosition.Y - this.height / 2f);
        }

        /// <summary>
        /// Unloads contents of the menu entry prior being disposed (and eventually deleted)
        /// </summary>
        public override void UnloadContent()
        {
            if (this.arrowTexture != null)
            {
                // The texture belongs to the shared ContentManager, which may hand it to other
                // entries and to the next LoadContent, so the reference is only dropped.
                this.arrowTexture = null;
            }
            base.UnloadContent();
        }
        #endregion

        #region Update And Draw
        /// <summary>
        /// Draws contents of the menu entry
        /// </summary>
        public override void Draw(ref GameTime gameTime)
        {
            base.Draw(ref gameTime);

            // With no arrow texture, neither the arrows nor the number are drawn.
            if (this.arrowTexture == null)
                return;

            DrunkGame.Instance.SpriteBatch.Draw(this.arrowTexture, leftArrowPosition, null,
                Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.100f);
            // The same texture, mirrored horizontally, forms the right arrow.
            DrunkGame.Instance.SpriteBatch.Draw(this.arrowTexture, rightArrowPosition, null,
                Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally, 0.100f);
            // While editing, the selected color is the blue set on the A press.
            Color color = this.IsSelected ? ParentMenuScreen.SelectedColor : ParentMenuScreen.UnselectedColor;

            DrunkGame.Instance.SpriteBatch.DrawString(ParentMenuScreen.Font, this.Value.ToString(),
                value_position + ParentMenuScreen.TextOffset, color,
                0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.100f);
        }
        #endregion
    }
}
