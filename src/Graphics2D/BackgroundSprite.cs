using System;
using DrunkLib.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DrunkLib.Graphics2D
{
    /// <summary>
    /// Class that represents a static image to be displayed only on the background and best used for static or
    /// non-animated images. This is faster and more efficient than using Animation2D.
    /// </summary>
    public class BackgroundSprite : Drunk2DGameObject
    {
        /// <summary>
        /// Loaded in LoadContent and disposed in UnloadContent; ClearBackground only drops the
        /// reference.
        /// </summary>
        private Texture2D mBackgroundTexture;
        private bool mOnlyInTrialMode;
        private string mLinkedTo;
        private string assetName;
        private string assetPath;
        private bool autoSize;
        Rectangle destinationRect;

        /// <summary>
        /// Default constructor
        /// </summary>
        public BackgroundSprite()
        {
            IsDrawEnabled = true;
            mBackgroundTexture = null;
            AssetName = string.Empty;
            
            // Default depth 1 places the background behind sprites drawn at lower depths under
            // back-to-front sorting.
            LayerDepth = 1;

            AutoSize = false;
            AssetPath = string.Empty;
            OnlyInTrialMode = false;
        }

        /// <summary>
        /// Copy constructor. Useful for copying lists with Write and Read from the pipeline.
        /// </summary>
        public BackgroundSprite(BackgroundSprite previousInstance)
            : base(previousInstance)
        {
            IsDrawEnabled = previousInstance.IsDrawEnabled;
            AssetName = previousInstance.AssetName;
            LayerDepth = previousInstance.LayerDepth;
            AutoSize = previousInstance.AutoSize;
            AssetPath = previousInstance.AssetPath;
            OnlyInTrialMode = previousInstance.OnlyInTrialMode;
        }

        /// <summary>
        /// Gets or sets if this background sprite is only displayed if game is in Trial Mode
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool OnlyInTrialMode
        {
            get { return mOnlyInTrialMode; }
            set { mOnlyInTrialMode = value; }
        }
        
        /// <summary>
        /// Gets or sets Gameobject's name that this object is linked to (in terms of texture information).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string LinkedTo
        {
            get { return mLinkedTo; }
            set { mLinkedTo = value; }
        }

        /// <summary>
        /// Gets or sets relative string path to background's texture.
        /// </summary>
        public string AssetName
        {
            get { return assetName; }
            set { assetName = value; }
        }

        /// <summary>
        /// Gets or sets texture asset path used when displaying this object on screen.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string AssetPath
        {
            get { return assetPath; }
            set { assetPath = value; }
        }

        /// <summary>
        /// Gets or sets if we're stretching the image over complete viewport.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool AutoSize
        {
            get { return autoSize; }
            set { autoSize = value; }
        }

        /// <summary>
        /// Gets or sets the Rectangle used when drawing the background in case it has to be auto-scaled.
        /// </summary>
        [ContentSerializerIgnore]
        public Rectangle DestRectangle
        {
            get
            {
                return destinationRect;
            }
            set
            {
                destinationRect = value;
            }
        }

        /// <summary>
        /// Loads the content of this game instance.
        /// </summary>
        /// <param name="content">The content.</param>
        public override void LoadContent(ref ContentManager content)
        {
            // Without an asset name nothing loads and IsLoaded stays unchanged.
            if (String.IsNullOrEmpty(AssetName))
            {
                return;
            }
            DrunkGame.Instance.LoggerClient.Log("Loading content for " + Name + ".");
            string file;
            if (String.IsNullOrEmpty(AssetPath))
            {
                // AssetPath, when given, is prefixed as is, so it must carry its own trailing
                // separator.
                file = "Image\\Backgrounds\\" + AssetName;
            }
            else
            {
                file = AssetPath + AssetName;
            }
            mBackgroundTexture = content.Load<Texture2D>(file);
            if (!AutoSize)
            {
                // A zero position means "not placed", so alignment applies; an explicit position
                // is kept.
                if (Position == Vector2.Zero)
                {
                    float alignX = 0;
                    float alignY = 0;
                    // Alignment only applies when the texture is smaller than the viewport in
                    // either dimension; otherwise only Offset positions it.
                    if (mBackgroundTexture.Width < DrunkGame.Instance.GraphicsDevice.Viewport.Width || mBackgroundTexture.Height < DrunkGame.Instance.GraphicsDevice.Viewport.Height)
                    {
                        if (this.Align == HorizontalAlign.Center)
                        {
                            alignX = DrunkGame.Instance.GraphicsDevice.Viewport.Width / 2 - (mBackgroundTexture.Width * Scale.X) / 2.0f;
                        }

                        if (this.Align == HorizontalAlign.Right)
                        {
                            alignX = DrunkGame.Instance.GraphicsDevice.Viewport.Width - mBackgroundTexture.Width * Scale.X ;
                        }

                        if (this.Valign == VerticalAlign.Middle)
                        {
                            alignY = DrunkGame.Instance.GraphicsDevice.Viewport.Height / 2 - mBackgroundTexture.Height * Scale.Y / 2.0f;
                        }

                        if (this.Valign == VerticalAlign.Bottom)
                        {
                            alignY = DrunkGame.Instance.GraphicsDevice.Viewport.Height - mBackgroundTexture.Height * Scale.Y;
                        }
                    }
                    Position = new Vector2(alignX + Offset.X, alignY + Offset.Y);
                }
            }
            else
            {
                // AutoSize stretches the image to the viewport as it is at load time; later
                // resizes are not followed.
                DestRectangle = new Rectangle(0, 0, DrunkGame.Instance.GraphicsDevice.Viewport.Width, DrunkGame.Instance.GraphicsDevice.Viewport.Height);
            }
            base.LoadContent(ref content);
        }

        /// <summary>
        /// Unloads the sprite and returns memory to OS.
        /// </summary>
        public override void UnloadContent()
        {
            if (!IsLoaded)
                return;

            // The texture belongs to the ContentManager, which may hand it to other sprites and to
            // the next LoadContent, so it is only let go here.
            mBackgroundTexture = null;
            base.UnloadContent();
        }
        
        /// <summary>
        /// Read content from input ContentManager object.
        /// </summary>
        /// <param name="input">ContentManager object to be used while reading content.</param>
        public override void ReadContent(ref ContentReader input)
        {
            // Field order must match what the content writer produced, after the base fields.
            base.ReadContent(ref input);
            //Copy BackgroundSprite attributes
            OnlyInTrialMode = input.ReadBoolean();
            AssetName = input.ReadString();
            AssetPath = input.ReadString();
            AutoSize = input.ReadBoolean();
        }

        /// <summary>
        /// Handles behavior regarding position, animation movement status, and any type of updates made into the object.
        /// This method receives an object filled with information regarding elapsed time between the last Update cycle.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(ref GameTime gameTime)
        {
        }

        /// <summary>
        /// Clears the background texture for this instance.
        /// </summary>
        public void ClearBackground()
        {
            // Dropping the reference hides the background since Draw skips a null texture; the
            // texture itself is not disposed.
            if (mBackgroundTexture == null)
                return;
            mBackgroundTexture = null;
        }

        /// <summary>
        /// Graphic output rendered per each frame update when this object is included into the Scene graph.
        /// This method receives an object filled with information regarding elapsed time between the last Update cycle.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(ref GameTime gameTime)
        {
            if (mBackgroundTexture == null)
                return;
            // Trial-only backgrounds are hidden once the game is no longer in trial mode.
            if (!Guide.IsTrialMode && OnlyInTrialMode == true)
                return;
            if (AutoSize == false)
            {
                DrunkGame.Instance.SpriteBatch.Draw(mBackgroundTexture, Position, SourceRectangle, DefaultColor, Rotation, Vector2.Zero, Scale, Effects, LayerDepth);
            }
            else
            {
                // The destination rectangle overload has no scale; stretching comes from
                // DestRectangle alone.
                DrunkGame.Instance.SpriteBatch.Draw(mBackgroundTexture, DestRectangle, SourceRectangle, DefaultColor, Rotation, Vector2.Zero, Effects, LayerDepth);
            }
        }
    }
}
