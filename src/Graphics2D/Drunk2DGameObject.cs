/*
 * Base class for 2D objects, holding the transform, sprite-drawing settings and alignment that
 * subclasses use, plus a loaded flag. Draw and Update do nothing here. LoadContent sets the loaded
 * flag and UnloadContent clears it, so an override that skips the base call leaves IsLoaded
 * unchanged. ReadContent fills every setting from a content stream in a fixed order, and the copy
 * constructor copies the same settings from another instance.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrunkLib.Graphics2D
{
	/// <summary>
	/// A 2D Entity for the Drunk2D named "Drunk2DGameObject"
	/// DrunkLib v1.0
	/// </summary>
	public class Drunk2DGameObject
	{
		private string name;
		private Vector2 position;
		private float rotation;
		private Vector2 scale;
		private Rectangle? sourceRectangle;
		private bool isDrawable;
		private bool isUpdateable;
		private SpriteEffects effect;
		private Color defaultColor;
		private float zdepth;
		private HorizontalAlign alignment;
		private VerticalAlign vAlign;
		private Vector2 offset;
		/// <summary>
		/// Written only through ResetLoaded, from the constructor, LoadContent and UnloadContent;
		/// IsLoaded has no setter.
		/// </summary>
		private bool loaded;

		public Drunk2DGameObject ()
		{
			ResetLoaded (false);
			Name = string.Empty;
			Position = Vector2.Zero;
			Rotation = 0.0f;
			Scale = Vector2.One;
			SourceRectangle = null;
			// Drawing and updating start disabled; content turns them on through ReadContent or
			// the properties.
			IsDrawEnabled = false;
			IsUpdateEnabled = false;
			Effects = SpriteEffects.None;
			DefaultColor = Color.White;
			LayerDepth = 0.0f;
			Align = HorizontalAlign.Left;
			Valign = VerticalAlign.Top;
			Offset = Vector2.Zero;
		}

		/// <summary>
		/// Copies every serialized setting but not the loaded flag, which keeps its default of
		/// false, so a copy counts as unloaded until its own LoadContent runs.
		/// </summary>
		public Drunk2DGameObject (Drunk2DGameObject originalInstance)
		{
			this.Name = originalInstance.Name;
			this.Position = originalInstance.Position;
			this.Rotation = originalInstance.Rotation;
			this.Scale = originalInstance.Scale;
			this.SourceRectangle = originalInstance.SourceRectangle;
			this.IsDrawEnabled = originalInstance.IsDrawEnabled;
			this.IsUpdateEnabled = originalInstance.IsUpdateEnabled;
			this.Effects = originalInstance.Effects;
			this.DefaultColor = originalInstance.DefaultColor;
			this.LayerDepth = originalInstance.LayerDepth;
			this.Align = originalInstance.Align;
			this.Valign = originalInstance.Valign;
			this.Offset = originalInstance.Offset;
		}

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public Vector2 Position {
			get { return position; }
			set { position = value; }
		}

		public float Rotation {
			get { return rotation; }
			set { rotation = value; }
		}

		public Vector2 Scale {
			get { return scale; }
			set { scale = value; }
		}

		/// <summary>
		/// Optional = true lets XML content omit this element, in which case the value set by the
		/// constructor stays.
		/// </summary>
		[ContentSerializer (Optional = true)]
		public Rectangle? SourceRectangle {
			get { return sourceRectangle; }
			set { sourceRectangle = value; }
		}

		[ContentSerializer (Optional = true)]
		public bool IsDrawEnabled {
			get { return isDrawable; }
			set { isDrawable = value; }
		}

		[ContentSerializer (Optional = true)]
		public bool IsUpdateEnabled {
			get { return isUpdateable; }
			set { isUpdateable = value; }
		}

		[ContentSerializer (Optional = true)]
		public SpriteEffects Effects {
			get { return effect; }
			set { effect = value; }
		}

		[ContentSerializer (Optional = true)]
		public Color DefaultColor {
			get {
				return defaultColor;
			}
			set {
				defaultColor = value;
			}
		}

		[ContentSerializer (Optional = true)]
		public float LayerDepth {
			get { return zdepth; }
			set { zdepth = value; }
		}

		[ContentSerializer (Optional = true)]
		public HorizontalAlign Align {
			get { return alignment; }
			set { alignment = value; }
		}

		[ContentSerializer (Optional = true)]
		public VerticalAlign Valign {
			get { return vAlign; }
			set { vAlign = value; }
		}

		[ContentSerializer (Optional = true)]
		public Vector2 Offset {
			get { return offset; }
			set { offset = value; }
		}

		/// <summary>
		/// Exposes GetHashCode as a property; ContentSerializerIgnore keeps it, like IsLoaded, out
		/// of serialized content.
		/// </summary>
		[ContentSerializerIgnore]
		public int HashCode {
			get { return this.GetHashCode (); }
		}

		[ContentSerializerIgnore]
		public bool IsLoaded {
			get { return loaded; }
		}

		private void ResetLoaded (bool loadState)
		{
			loaded = loadState;
		}

		#region Engine's virtual methods

		public virtual void Draw (ref GameTime gameTime)
		{

		}

		public virtual void Update (ref GameTime gameTime)
		{

		}

		public virtual void LoadContent (ref ContentManager content)
		{
			ResetLoaded (true);
		}

		public virtual void UnloadContent ()
		{
			ResetLoaded (false);
		}

		/// <summary>
		/// Reads in a fixed order that must match the writer: name, position, rotation, scale,
		/// source rectangle, the two enable flags, effects, color, depth, both alignments and
		/// offset. Character2D calls this before reading its own fields.
		/// </summary>
		public virtual void ReadContent (ref ContentReader input)
		{
			Name = input.ReadString ();

			Position = input.ReadVector2 ();
			Rotation = input.ReadSingle ();
			Scale = input.ReadVector2 ();
			SourceRectangle = input.ReadObject<Rectangle?> ();
			IsDrawEnabled = input.ReadBoolean ();
			IsUpdateEnabled = input.ReadBoolean ();
			Effects = input.ReadObject<SpriteEffects> ();
			DefaultColor = input.ReadColor ();
			LayerDepth = input.ReadSingle ();
			Align = input.ReadObject<HorizontalAlign> ();
			Valign = input.ReadObject<VerticalAlign> ();
			Offset = input.ReadVector2 ();

			// A zero scale, such as one left at its default in the content, is replaced with (1,
			// 1) so the object keeps unit size instead of collapsing to nothing.
			if (Scale == Vector2.Zero)
				Scale = Vector2.One;
		}

		#endregion
	}

}
