#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrunkLib.Core;
using DrunkLib.Input;
#endregion

namespace DrunkLib.Menu
{
    #region ListBoxEntry Class
    /// <summary>
    /// Represents a single entry in a ListBoxEntry control. Handles
    /// updating and drawing the entry and animating it.
    /// </summary>
	public sealed class ListBoxEntry : MenuEntry
	{
        #region Fields

		float listBoxPosX;
		List<string> optionsStringList;

		public event EventHandler<ValueEventArgs> OnValueChanged;
		bool isEditing;
		bool wasPulsating;
		Color previousSelectedColor;
		int selectedIndex;
		Vector2 textPosition;
		Vector2 leftElementPosition;
		Vector2 rightElementPosition;
		Texture2D elementTexture;
		string elementAssetName;
		#endregion

        #region Properties

        /// <summary>
        /// Gets or sets the X position of the list box element
        /// </summary>
		[ContentSerializer(Optional = true)]
        public float ListBoxPosX
		{
			get
			{
				return listBoxPosX;
			}

			set
			{
				listBoxPosX = value;
			}
		}

        /// <summary>
        /// Gets or sets the list of options available for this list
        /// </summary>
		[ContentSerializer(CollectionItemName = "Option")]
        public List<string> OptionsStringList
		{
			get
			{
				return optionsStringList;
			}

			set
			{
				optionsStringList = value;
			}
		}

        /// <summary>
        /// Gets or sets the name of the element asset (the little square with the arrow) contained
        /// in this list box.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public string ElementAssetName
		{
			get
			{
				return elementAssetName;
			}

			set
			{
				elementAssetName = value;
			}
		}
        #endregion

        #region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public ListBoxEntry()
			: base()
		{
			OptionsStringList = new List<string>();
			isEditing = false;
			wasPulsating = false;
			selectedIndex = 0;
			textPosition = Vector2.Zero;
			ElementAssetName = string.Empty;
			ListBoxPosX = 0;
		}

		#endregion

        #region Events Handling
        /// <summary>
        /// Registers the event handlers
        /// </summary>
		public override void RegisterEvents()
		{
			base.RegisterEvents();
			DrunkGame.Instance.InputHandler.OnButtonClicked += OnButtonClicked;
		}


        /// <summary>
        /// Unregisters the event handlers
        /// </summary>
		public override void UnregisterEvents()
		{
			base.UnregisterEvents();
			DrunkGame.Instance.InputHandler.OnButtonClicked -= OnButtonClicked;
		}

        #endregion

        #region Content Gathering

        /// <summary>
        /// Reads the content of this instance written by MenuEntry_Writer
        /// </summary>
        /// <param name="input"></param>
		protected internal override void ReadContent(ref ContentReader input)
		{
			base.ReadContent(ref input);
			ListBoxPosX = input.ReadSingle();
			OptionsStringList = input.ReadObject<List<string>>();
			ElementAssetName = input.ReadString();
		}

        /// <summary>
        /// Loads the content of this entry
        /// </summary>
        /// <param name="content"></param>
		public override void LoadContent(ref ContentManager content)
		{
			base.LoadContent(ref content);
			if (!string.IsNullOrEmpty(ElementAssetName))
			{
				elementTexture = content.Load<Texture2D>(@"Menu\" + ElementAssetName);
			}

            // Auto-determine the longest string to determine the X position of the arrows.
			float longest = 0;
			foreach (string item in OptionsStringList)
			{
				float w = ParentMenuScreen.Font.MeasureString(item).X;
				if (w > longest)
				{
					longest = w;
				}
			}

			// Without an element texture no arrow or text positions are computed and Draw returns
			// early, so the option text is never shown either.
			if (elementTexture == null)
			{
				return;
			}

			// Arrows are vertically centred on the entry's Y. This depends on Position already
			// being set by the base LoadContent call above.
			leftElementPosition = new Vector2(ListBoxPosX, Position.Y - (elementTexture.Height / 2));
			// The right arrow is placed after the left arrow, the widest option and a 10-pixel
			// gap, so it never overlaps any option text.
			rightElementPosition = new Vector2(leftElementPosition.X + elementTexture.Width + longest + 10, leftElementPosition.Y);
			// The text starts after the left arrow and is centred within the widest option using
			// the first option's width, plus 5 pixels of padding. With a 16-pixel arrow, longest
			// 100 and a first option 60 wide, the text sits 16 + 20 + 5 = 41 pixels right of the
			// left arrow. The first option is read here, so an entry with a texture and no options
			// throws at load.
			textPosition = new Vector2(leftElementPosition.X + elementTexture.Width +
				(longest - ParentMenuScreen.Font.MeasureString(OptionsStringList[0]).X) / 2 + 5,
				 leftElementPosition.Y - (height / 2));
		}

        #endregion

        #region Draw

        /// <summary>
        /// Draws the entry.
        /// </summary>
        /// <param name="gameTime">Time elapsed since the last call to Update.</param>
		public override void Draw(ref GameTime gameTime)
		{
			base.Draw(ref gameTime);
			if (elementTexture == null)
			{
				return;
			}

			// Draw the selector graphic
			DrunkGame.Instance.SpriteBatch.Draw(elementTexture, leftElementPosition, null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.1f);
			DrunkGame.Instance.SpriteBatch.Draw(elementTexture, rightElementPosition, null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally, 0.10f);

			Color color = IsSelected ? ParentMenuScreen.SelectedColor : ParentMenuScreen.UnselectedColor;
			DrunkGame.Instance.SpriteBatch.DrawString(ParentMenuScreen.Font, OptionsStringList[selectedIndex], textPosition + ParentMenuScreen.TextOffset, color, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.10f);
		}
		#endregion

        #region Buttons Handling

        /// <summary>
        /// Handles the buttons being pressed. If the press was left or right, changed the value.
        /// </summary>
        /// <param name="sender">Who sent this event</param>
        /// <param name="e">Event containing the buttons being pressed</param>
		void OnButtonClicked(object sender, ButtonEventArgs e)
		{
            // We care about this press only if this entry is selected.
			if (!IsSelected)
			{
				return;
			}

			foreach (Buttons button in e.ButtonsList)
			{
                // If a confirm is getting pressed, start editing the value.
				if (button == Buttons.A && !isEditing)
				{
					// While editing, the parent screen's own button and selection-change handlers
					// are detached. Up or down then cannot move the selection away in the middle
					// of an edit.
					isEditing = true;
					DrunkGame.Instance.SoundManager.PlaySFX(@"Menu\MenuSelect");
					if (ParentMenuScreen.Pulsate)
					{
						// Pulsing is remembered and turned off during editing so the blue editing
						// colour shows on a steady entry. B restores it only if it was on before.
						wasPulsating = true;
						ParentMenuScreen.Pulsate = false;
					}
					previousSelectedColor = ParentMenuScreen.SelectedColor;
					ParentMenuScreen.SelectedColor = Color.Blue;
					DrunkGame.Instance.InputHandler.OnButtonClicked -= ParentMenuScreen.OnButtonClicked;
					ParentMenuScreen.OnSelectedEntryChanged -= ParentMenuScreen.OnEntryChanged;
                    
					// Returning ends processing of the remaining buttons in this event, so a press
					// that starts editing cannot also change the value in the same event.
					return;
				}

                // If the value is being edited, then end it.
				if (button == Buttons.B && isEditing)
				{
					isEditing = false;
					DrunkGame.Instance.SoundManager.PlaySFX(@"Menu\MenuBack");
					if (wasPulsating)
					{
						ParentMenuScreen.Pulsate = true;
						wasPulsating = false;
					}
					ParentMenuScreen.SelectedColor = previousSelectedColor;
					// These re-attachments must mirror the detachments made on A exactly.
					// Otherwise the parent screen's handlers would be lost or subscribed twice.
					DrunkGame.Instance.InputHandler.OnButtonClicked += ParentMenuScreen.OnButtonClicked;
					ParentMenuScreen.OnSelectedEntryChanged += ParentMenuScreen.OnEntryChanged;
                    
					return;
				}

                // If left was pressed, left shift the value (if editing), fire an event, return (since we are done here).
				if (button == Buttons.LeftThumbstickLeft || button == Buttons.DPadLeft)
				{
					if (isEditing)
					{
						// Moving left from the first option wraps to the last one. With 3 options,
						// index 0 becomes 2.
						selectedIndex--;
						if (selectedIndex < 0)
						{
							selectedIndex = OptionsStringList.Count - 1;
						}
                        
						if (OnValueChanged != null)
						{
							// Handlers receive null event args, so they must read the new value
							// from the sender.
							OnValueChanged(this, null);
						}
						return;
					}

				} // If right is being pressed, do the opposite.
				if (button == Buttons.LeftThumbstickRight || button == Buttons.DPadRight)
				{
					if (isEditing)
					{
						// Moving right wraps with modulo, so with 3 options index 2 becomes 0. An
						// empty options list throws DivideByZeroException here.
						selectedIndex = (selectedIndex + 1) % OptionsStringList.Count;
                        
						if (OnValueChanged != null)
						{
							OnValueChanged(this, null);
						}
					}
				}
			}
		}
    #endregion
	}
    #endregion
}
