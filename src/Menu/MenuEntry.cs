#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Xml.Serialization;
using DrunkLib.Core;
using DrunkLib.Graphics2D;
using DrunkLib.Audio;
using DrunkLib.Input;
#endregion

namespace DrunkLib.Menu
{
    #region MenuEntry Class
    /// <summary>
    /// Represents a single entry in a menu. The entry can be selected or not and can be activated.
    /// </summary>
	public class MenuEntry
	{
    #region Fields
		string text;
		bool visible;
		bool suppressEventRegistration;
		protected List<PlayerIndex> selectingPlayer;
		float selectionFade;
		protected float width;
		protected float height;
		public virtual event EventHandler<ButtonEventArgs> OnClicked;
		public virtual event EventHandler<EventArgs> OnPressed;
		public virtual event EventHandler<EventArgs> OnTextChanged;

		bool isRegisteredEvents;
		string name;
		string group;
		bool enabled;
		bool onRefreshScreenRemoveMe;
		Vector2 position;
		HorizontalAlign? align;
		VerticalAlign? valign;
		bool disabledInTrialMode;
		bool hideOnFullGame;
		List<Script> scriptList;
		bool isSelected;
		MenuScreen parentMenuScreen;
		float scale;
		Color color;
    #endregion


    #region Properties

        /// <summary>
        /// Gets whether the event handlers of this entry are registered.
        /// </summary>
        public bool IsRegisteredEvents
		{
			get
			{
				return isRegisteredEvents;
			}
		}

        #region ContentSerializer
        /// <summary>
        /// Gets or sets the name of this entry.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public string Name
		{
			get
			{
				return name;
			}

			set
			{
				name = value;
			}
		}

        /// <summary>
        /// Gets or sets the group of this entry.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public string Group
		{
			get
			{
				return group;
			}

			set
			{
				group = value;
			}
		}

        /// <summary>
        /// Gets or sets the text label to display when drawing the menu entry.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public string Text
		{
			get { return text; }
			set {
				text = value;
				if (OnTextChanged != null)
				{
					OnTextChanged(this, new EventArgs());
				}
			}
		}


        /// <summary>
        /// Gets or sets whether this entry is enabled or not. A disabled entry cannot be selected or
        /// used.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        
        /// <summary>
        /// Gets or sets whether this entry is visible or not. An invisible enty will not be drawn on-screen.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public bool Visible
        {
            get { return visible; }
            set 
			{ 
				visible = value;
				// Without a running game instance there is no event system to register with, so
				// only the flag is stored.
				if (DrunkGame.Instance == null)
				{
					return;
				}
                // Changing visibility attaches or detaches the entry's handlers. Registration
                // stays suppressed until ReadContent has finished, so setting Visible while
                // content is still loading never registers events early.
                if (visible && !suppressEventRegistration)
                {
                    RegisterEvents();
                }
                else
                {
                    UnregisterEvents();
                }
			}
        }


        /// <summary>
        /// Gets or sets whether this entry should be removed each time the menu refreshes.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public bool OnRefreshScreenRemoveMe
		{
			get
			{
				return onRefreshScreenRemoveMe;
			}

			set
			{
				onRefreshScreenRemoveMe = value;
			}
		}
        #endregion


		#region Position Related Classes
        /// <summary>
        /// Gets or sets the position of this entry.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public Vector2 Position
		{
			get
			{
				return position;
			}

			set
			{
				position = value;
			}
		}


        /// <summary>
        /// Gets or sets the horizontal alignment of this menu entry.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public HorizontalAlign? Align
		{
			get
			{
				return align;
			}

			set
			{
				align = value;
			}
		}


        /// <summary>
        /// Gets or sets the vertical alignment of this menu entry.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public VerticalAlign? Valign
		{
			get
			{
				return valign;
			}

			set
			{
				valign = value;
			}
		}
		#endregion


        #region Game Version Related
        /// <summary>
        /// Gets or sets whether this menu entry should be disabled while the trial mode is on.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public bool DisabledInTrialMode
		{
			get
			{
				return disabledInTrialMode;
			}

			set
			{
				disabledInTrialMode = value;
			}
		}


        /// <summary>
        /// Gets or sets whether this menu entry should be hidden while the trial mode is off.
        /// </summary>
		[ContentSerializer(Optional = true)]
        public bool HideOnFullGame
		{
			get
			{
				return hideOnFullGame;
			}

			set
			{
				hideOnFullGame = value;
			}
		}
		#endregion

#region Scripts

        /// <summary>
        /// Gets the list of scripts associated with this entry
        /// </summary>
		[ContentSerializer(CollectionItemName = "Script", Optional = true)]
        public List<Script> ScriptList
		{
			get
			{
				return scriptList;
			}

			set
			{
				scriptList = value;
			}
		}
        #endregion


#region Non-Serialized
        /// <summary>
        /// Gets or sets whether this entry is currently selected.
        /// </summary>
		[ContentSerializerIgnore]
        public bool IsSelected
		{
			get
			{
				return isSelected;
			}

			set
			{
				isSelected = value;
			}
		}

        /// <summary>
        /// Gets or sets the parent menu screen
        /// </summary>
		[ContentSerializerIgnore]
        public MenuScreen ParentMenuScreen
		{
			get
			{
				return parentMenuScreen;
			}

			set
			{
				parentMenuScreen = value;
			}
		}


        /// <summary>
        /// Gets the amount by which to scale the title when the user hovers over it.
        /// </summary>
		[ContentSerializerIgnore]
        public float Scale
		{
			get
			{
				return scale;
			}
		}

        /// <summary>
        /// Gets the color the menu entry should be drawn in.
        /// </summary>
		[ContentSerializerIgnore]
        public Color Color
		{
			get
			{
				return color;
			}
		}
        #endregion

        /// <summary>
        /// Registers the event handlers
        /// </summary>
		public virtual void RegisterEvents()
		{
			// This guard makes registering idempotent, so repeated Visible changes never attach
			// the script handlers twice.
			if (IsRegisteredEvents)
			{
				return;
			}
            
			foreach (Script item in ScriptList)
			{
                DrunkGame.Instance.RegisterEvent(this, DrunkScriptList.Instance, item.EventName, item.Action);
			}
			isRegisteredEvents = true;
		}


        /// <summary>
        /// Unregisters the event handlers
        /// </summary>
		public virtual void UnregisterEvents()
		{
			// Skipped when nothing is registered, so unregistering twice is harmless.
			if (!IsRegisteredEvents)
			{
				return;
			}
            
			foreach (Script item in ScriptList)
			{
                DrunkGame.Instance.UnregisterEvent(this, DrunkScriptList.Instance, item.EventName, item.Action);
			}
			isRegisteredEvents = false;
		}
    #endregion


    #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="text">Text the entry will display.</param>
		public MenuEntry(string text)
		{
			this.text = text;
			position = Vector2.Zero;
			isSelected = false;
			scriptList = new List<Script>();
			width = 0;
			height = 0;
			scale = 1.0f;
			color = Color.White;
			align = null;
			valign = null;
			onRefreshScreenRemoveMe = false;
			visible = true;
			isRegisteredEvents = false;
			group = string.Empty;
			// Built in code, with no content to read first, so Visible registers at once.
			suppressEventRegistration = false;
			enabled = true;
			name = string.Empty;
			selectingPlayer = new List<PlayerIndex>();
			disabledInTrialMode = false;
			hideOnFullGame = false;
		}


        /// <summary>
        /// Constructor, for content loading only.
        /// </summary>
		public MenuEntry()
		{
			position = Vector2.Zero;
			isSelected = false;
			scriptList = new List<Script>();
			width = 0;
			height = 0;
			scale = 1.0f;
			color = Color.White;
			text = string.Empty;
			onRefreshScreenRemoveMe = false;
			visible = true;
			group = string.Empty;
			suppressEventRegistration = true;
			enabled = true;
			name = string.Empty;
			selectingPlayer = new List<PlayerIndex>();
			disabledInTrialMode = false;
			hideOnFullGame = false;
		}
    #endregion


#region Content Loading
        /// <summary>
        /// Read my content.
        /// </summary>
		protected internal virtual void ReadContent(ref ContentReader input)
		{
			Name = input.ReadString();
			Group = input.ReadString();
			Text = input.ReadString();
			Enabled = input.ReadBoolean();
			Visible = input.ReadBoolean();
			OnRefreshScreenRemoveMe = input.ReadBoolean();
			Position = input.ReadVector2();
			Align = input.ReadObject<HorizontalAlign?>();
			Valign = input.ReadObject<VerticalAlign?>();
			DisabledInTrialMode = input.ReadBoolean();
			HideOnFullGame = input.ReadBoolean();
			ScriptList = input.ReadObject<List<Script>>();
			// Registration is allowed only after every field, including ScriptList, has been read.
			// Visible is read before ScriptList, so registering at that point would attach an
			// incomplete script list.
			suppressEventRegistration = false;
		}
    #endregion


    #region Load/Update/Draw
        /// <summary>
        /// Loads the menu entry content.
        /// </summary>
        /// <param name="content">Content manager.</param>
		public virtual void LoadContent(ref ContentManager content)
		{
			// Any non-zero position from content is kept as placed. Only entries left at zero are
			// laid out automatically.
			if (Position != Vector2.Zero)
			{
				return;
			}
			float vSpacing = 0, hSpacing = 0;
			if (height == 0f || width == 0f)
			{
				width = ParentMenuScreen.Font.MeasureString(Text).X;
				// Half the line spacing is used as the height, matching the draw origin, which
				// centres the text on Position.Y.
				height = ParentMenuScreen.Font.LineSpacing / 2;
			}

			int index = ParentMenuScreen.GetMenuEntryIndex(this, false);
			if (ParentMenuScreen.ElementsOffset.Y > 0)
			{
				// Entries are stacked by their index. For example, index 2, height 12 and a
				// vertical offset of 20 give 2*12 + 2*20 = 64 below the start position. Each entry
				// uses its own height, so entries of uneven size do not line up evenly.
				vSpacing = ((index * height) + (index * ParentMenuScreen.ElementsOffset.Y));
			}
			if (ParentMenuScreen.ElementsOffset.X > 0)
			{
				hSpacing = ((index * width) + (index * ParentMenuScreen.ElementsOffset.X));
			}
			float X = ParentMenuScreen.StartPosition.X + hSpacing;
			float Y = ParentMenuScreen.StartPosition.Y + vSpacing;
			// An alignment overrides the computed coordinate on its axis only, so an entry can be
			// centred horizontally and still stacked vertically.
			if (Align != null)
			{
				if (Align == HorizontalAlign.Left)
				{
					X = 0;
				}
				if (Align == HorizontalAlign.Center)
				{
					X = (DrunkGame.Instance.GraphicsDevice.Viewport.Width / 2) - (width / 2);
				}
				if (Align == HorizontalAlign.Right)
				{
					X = (DrunkGame.Instance.GraphicsDevice.Viewport.Width) - width;
				}
			}
			if (Valign != null)
			{
				if (Valign == VerticalAlign.Top)
				{
					Y = 0;
				}
				if (Valign == VerticalAlign.Middle)
				{
					Y = (DrunkGame.Instance.GraphicsDevice.Viewport.Height / 2) - (height / 2);
				}
				if (Valign == VerticalAlign.Bottom)
				{
					Y = (DrunkGame.Instance.GraphicsDevice.Viewport.Height) - height;
				}
			}
			Position = new Vector2(X, Y);
		}


        /// <summary>
        /// Unloads the menu entry content.
        /// </summary>
		public virtual void UnloadContent()
		{
			// The handlers go first: with the list emptied they could not be found again.
			UnregisterEvents();
			ScriptList.Clear();
		}


        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        /// <param name="isSelected">True if this entry is selected, else false.</param>
        /// <param name="SelectingPlayers">List of players capable of selecting this entry.</param>
        /// <param name="gameTime">Time elapsed since the last call to Update.</param>
		public virtual void Update(bool isSelected, List<PlayerIndex> SelectingPlayers, ref GameTime gameTime)
		{
			// Four times the elapsed seconds means the selection fade goes from 0 to 1 in a
			// quarter second.
			float transitionDelta = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

			IsSelected = isSelected;
			if (!IsSelected)
			{
				selectingPlayer.Clear();
			}
			else
			{
				// The caller's list is stored by reference, so a later Clear on an unselected
				// frame empties the caller's list as well.
				selectingPlayer = SelectingPlayers;
			}

			// Set the color.
			color = IsSelected ? ParentMenuScreen.SelectedColor : ParentMenuScreen.UnselectedColor;

			// Default not scaled
			scale = 1.0f;

			// Pulsates (if wanted) if selected
			if (ParentMenuScreen.Pulsate)
			{
				double time = gameTime.TotalGameTime.TotalSeconds;
				// The sine is shifted into the range 0 to 2. With the 0.05 factor at full fade,
				// the scale therefore swings between 1.0 and 1.1.
				float pulsate = (float)(Math.Sin(time * 6) + 1);
				scale = Scale + (pulsate * 0.05f * selectionFade);

			}

			// Magnifies (if wanted) if selected
			if (ParentMenuScreen.Magnify)
			{
				// Magnify is applied after pulsate and replaces its result, so when both are on
				// only the steady 1.1 enlargement takes effect.
				scale = Scale + (0.10f * selectionFade);
			}


			// This uses the parameter, which equals IsSelected here. The fade is advanced after
			// the scale is computed, so the scale lags one frame behind.
			if (isSelected)
			{
				selectionFade = Math.Min(selectionFade + transitionDelta, 1);
			}
			else
			{
				selectionFade = Math.Max(selectionFade - transitionDelta, 0);
			}
		}


        /// <summary>
        /// Draws the menu entry
        /// </summary>
        /// <param name="gameTime">Time elapsed since the last call to Update.</param>
		public virtual void Draw(ref GameTime gameTime)
		{
			if (!Visible)
			{
				return;
			}
			// Retr the font from the parent screen in use
			SpriteFont font = ParentMenuScreen.Font;
			if (font == null)
			{
				return;
			}
			// Make sure Text is set.
			if (string.IsNullOrEmpty(Text))
			{
				return;
			}

			// Draw text, centered on the middle of each line.
			Vector2 origin = new Vector2(0, font.LineSpacing / 2);
			DrunkGame.Instance.SpriteBatch.DrawString(font, text, Position + ParentMenuScreen.TextOffset, Color, 0, origin, Scale, SpriteEffects.None, 0.09f);
		}
    #endregion
	}
    #endregion
}
