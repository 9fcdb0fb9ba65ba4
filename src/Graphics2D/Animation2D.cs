using System.Collections.Generic;
using DrunkLib.Core;
using System;
using DrunkLib.Util;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrunkLib.Graphics2D
{
    /// <summary>
    /// Helper class used to draw toggling hints, movement notices...
    /// </summary>
    public class Animation2D : Drunk2DGameObject
    {
        /// <summary>
        /// mBaseScale is the scale without pulsation: Update resets Scale to it each
        /// tick so pulsation does not accumulate.
        /// </summary>
        private Vector2 mBaseScale, mCenterOrigin, mStartPosition;
        private Rectangle mFrameRect;
        private bool mCenterOriginComputed;
        /// <summary>
        /// Raised only from Update, and only when the new CurrentFrame is listed in OnFrameValues.
        /// </summary>
        private EventHandler<EventArgs> mOnFrameHandler; //Multicast delegate, allows to execute each subscribed method after a specific frame occur

        /// <summary>
        /// Index of the frame currently shown.
        /// </summary>
        protected ushort mCurrentFrame;
        /// <summary>
        /// Number of times this animation has looped or reversed.
        /// </summary>
        protected int mLoopCount = 0;
        /// <summary>
        /// Flag to disable reverse animation only for animations with IsReverse property enable
        /// </summary>
        protected bool mReverseEnabled = false;
        /// <summary>
        /// Time passed between each animation's draw.
        /// </summary>
        protected float mTimeSinceLastFrame;

        public Animation2D()
        {
            initialize();
        }

        public Animation2D(Drunk2DGameObject parentObject)
        {
            initialize();
            Parent2DObject = parentObject;
        }


        /// <summary>
        /// Copy constructor. Useful for copying lists with Write and Read from the pipeline.
        /// </summary>
        public Animation2D(Animation2D originalInstance)
            : base(originalInstance)
        {
            Asset = originalInstance.Asset;
            Speed = originalInstance.Speed;
            StopOnPos = originalInstance.StopOnPos;
            RotationIncrement = originalInstance.RotationIncrement;
            CenterOrigin = originalInstance.CenterOrigin;
            RelativePosition = originalInstance.RelativePosition;
            Parent2DObject = originalInstance.Parent2DObject;
            mCurrentFrame = originalInstance.CurrentFrame;
            SkipOutScreenChecks = originalInstance.SkipOutScreenChecks;
            FramesList = originalInstance.FramesList;
            FrameSize = originalInstance.FrameSize;
            FramesCount = originalInstance.FramesCount;
            FramesDuration = originalInstance.FramesDuration;
            StillDuration = originalInstance.StillDuration;
            IsLoop = originalInstance.IsLoop;
            LoopCount = originalInstance.LoopCount;
            IsReverseAnim = originalInstance.IsReverseAnim;
            HoldAnimation = originalInstance.HoldAnimation;
            OnFrameValues = new List<UInt16>(originalInstance.OnFrameValues);
            ScriptList = new List<Script>(originalInstance.ScriptList);
            Pulsate = originalInstance.Pulsate;
            PulsationIntensity = originalInstance.PulsationIntensity;
            // Copies Scale into the base scale so a copy pulses around the same size as the
            // original.
            mBaseScale = originalInstance.Scale;
        }
        /// <summary>
        /// Event that allows to execute different methods after a specific frame in the animation
        /// Has to be binded with the OnFrameValues Asset attribute in order to be called
        /// </summary>
        public event EventHandler<EventArgs> OnFrame
        {
            add
            {
                mOnFrameHandler += value;
            }
            remove
            {
                mOnFrameHandler -= value;
            }
        }

        /// <summary>
        /// Gets or sets texture asset name used for graphic representation.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string Asset { get; set; }

        /// <summary>
        /// Flags if pulsate effect is being applied
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool Pulsate { get; set; }

        /// <summary>
        /// Gets or sets pulsation offset for scale.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float PulsationIntensity { get; set; }

        /// <summary>
        /// Gets or sets the linear speed of animation in game.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 Speed { get; set; }

        /// <summary>
        /// Gets or sets the position coordinates where animation should stop.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 StopOnPos { get; set; }

        /// <summary>
        /// Gets or sets if the animation original position is kept all the time (skips checks for screen out of bounds).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool SkipOutScreenChecks { get; set; }

        /// <summary>
        /// Gets or sets the angle increment to animation, to perform rotation effects.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float RotationIncrement { get; set; }

        /// <summary>
        /// Gets or sets if animation's center is relative to the object's center.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool CenterOrigin { get; set; }

        /// <summary>
        /// Gets or sets the relative position in pixels of the animation based on parent's current position.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 RelativePosition { get; set; }

        /// <summary>
        /// Gets the GameObject2D where this animation is attached to.
        /// </summary>
        [ContentSerializerIgnore]
        public Drunk2DGameObject Parent2DObject { get; set; }

        /// <summary>
        /// Gets or sets the size dimension of each frame in the complete strip.
        /// </summary>
        public Vector2 FrameSize { get; set; }

        /// <summary>
        /// Gets or sets the index of the current frame shown in animation.
        /// </summary>
        [ContentSerializerIgnore]
        public ushort CurrentFrame
        {
            get { return mCurrentFrame; }
            set
            {
                // The clamp stops at FramesCount, one past the last index, so the loop logic can
                // see "finished". Decrementing from 0 wraps the ushort to 65535 and clamps back to
                // FramesCount.
                mCurrentFrame = Convert.ToUInt16(MathHelper.Clamp(value, 0f, FramesCount));
                // At FramesCount the source rectangle is left unchanged, so the last real frame
                // stays visible.
                if (mCurrentFrame < FramesCount)
                {
                    //Get columns in the row
                    int cols = Convert.ToInt32(FramesList.Width / FrameSize.X);

                    //Model: row = integer(index / total_columns)
                    //Model: column = index % total_columns
                    int col = mCurrentFrame % cols;
                    // Frames are laid out row by row, for example 10 frames of 64 px on a 256 px
                    // wide sheet give 4 columns, so frame 6 is at column 2, row 1 (x 128, y 64).
                    int row = mCurrentFrame / cols;

                    //Displace sprite's axis to the specific frame based on index
                    mFrameRect.X = col * (int)FrameSize.X;
                    mFrameRect.Y = row * (int)FrameSize.Y;
                }
            }
        }

        /// <summary>
        /// Gets or sets the strip of animation's frames.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D FramesList { get; set; }

        /// <summary>
        /// Gets or sets the number of frames in the complete strip.
        /// </summary>
        public ushort FramesCount { get; set; }

        /// <summary>
        /// Gets or sets the time span that each frame is displayed on the screen.
        /// </summary>
        public float FramesDuration { get; set; }

        /// <summary>
        /// Gets or sets the time span of the last frame, while animation is completed, before it stops or resets.
        /// </summary>
        public float StillDuration { get; set; }

        /// <summary>
        /// Gets or sets whether animation is constantly running or it has to be stopped after first complete frames loop.
        /// </summary>
        public bool IsLoop { get; set; }

        /// <summary>
        /// Points how many times the animation stops when has reached the last frame.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Int16 LoopCount { get; set; }

        /// <summary>
        /// Gets or sets whether animation has to be reproduced backwards also.
        /// </summary>
        public bool IsReverseAnim { get; set; }

        /// <summary>
        /// Gets or sets whether the last animation's frame has to be displayed once animation has finished or animation should be hidden.
        /// </summary>
        public bool HoldAnimation { get; set; }

        /// <summary>
        /// Gets or sets the list of values for which OnFrameHandler event will be triggered once has reached the specific frame.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<UInt16> OnFrameValues { get; set; }

        /// <summary>
        /// Contains all elements to be executed when the Scripting Engine is used.
        /// </summary>
        [ContentSerializer(CollectionItemName = "Script", Optional = true)]
        public List<Script> ScriptList { get; set; }

        /// <summary>
        /// Shared by both non-copying constructors. mBaseScale starts at Vector2.One so the
        /// first Update restores a unit scale.
        /// </summary>
        private void initialize()
        {
            Asset = String.Empty;
            Speed = Vector2.Zero;
            RotationIncrement = 0.0f;
            CenterOrigin = false;
            RelativePosition = Vector2.Zero;
            Parent2DObject = null;
            mCurrentFrame = 0;
            FramesList = null;
            FramesCount = 0;
            FramesDuration = 0f;
            StillDuration = 0f;
            IsLoop = false;

            LoopCount = 0;

            IsReverseAnim = false;

            HoldAnimation = false;
            OnFrameValues = new List<UInt16>();

            ScriptList = new List<Script>();

            SkipOutScreenChecks = false;

            mTimeSinceLastFrame = 0f;

            mReverseEnabled = false;
            mLoopCount = 0;


            mCenterOrigin = Vector2.Zero;
            StopOnPos = Vector2.Zero;
            mCenterOriginComputed = false;
            mStartPosition = Vector2.Zero;
            FrameSize = Vector2.Zero;
            Pulsate = false;
            PulsationIntensity = 0.0f;
            mBaseScale = Vector2.One;
        }

        /// <summary>
        /// Activates animation update and drawing in each game loop.
        /// </summary>
        public void Play()
        {
            IsDrawEnabled = true;
            IsUpdateEnabled = true;
        }

        /// <summary>
        /// De-activates animation update and drawing. Resets animation to first frame.
        /// </summary>
        public void Stop()
        {
            // Goes through the CurrentFrame setter, which moves the source rectangle back to frame
            // 0 only when FramesCount is above zero.
            CurrentFrame = 0;
            IsUpdateEnabled = false;
            // With HoldAnimation the sprite stays drawn but frozen; otherwise it disappears.
            IsDrawEnabled = HoldAnimation;
        }

        /// <summary>
        /// Loads texture's asset based on a name or creates it in run-time.
        /// Acording to Parent2DObject existance, position is auto-aligned accordingly.
        /// </summary>
        /// <param name="content">The content.</param>
        public override void LoadContent(ref ContentManager content)
        {
            // A second call would reload the texture and reset the source rectangle, so it is
            // skipped.
            if (IsLoaded)
            {
                DrunkGame.Instance.LoggerClient.Log("Content for " + Name + " already loaded.");
                return;
            }
            string asset;
            Character2D character = Parent2DObject as Character2D;

            // Animations owned by a Character2D always use the per-character folder and naming
            // convention, ignoring Asset.
            if (Parent2DObject != null && character != null)
            {
                DrunkGame.Instance.LoggerClient.Log("Loading content for " + Name + " from character " + Parent2DObject.Name + ".");
                asset = "Animations/" + Parent2DObject.Name + "/" + Parent2DObject.Name.ToLower() + "_" + Name.ToLower();
            }
            else
            {
                string logName;
                if (String.IsNullOrEmpty(Asset))
                {
                    asset = "Animations/" + Name.ToLower();
                    logName = Name;
                }
                else
                {
                    asset = "Animations/" + Asset.ToLower();
                    logName = Asset;
                }
                DrunkGame.Instance.LoggerClient.Log("Loading content for " + logName + ".");
            }

            FramesList = content.Load<Texture2D>(asset);
            // UpdateParams needs FramesList for its alignment maths, so the texture must be loaded
            // first.
            UpdateParams();

            // Created after loading so the first draw shows frame 0 at the frame size.
            mFrameRect = new Rectangle(0, 0, (int)FrameSize.X, (int)FrameSize.Y);
            base.LoadContent(ref content);
        }

        /// <summary>
        /// Updates the animation parameters based on Parent's Object current state.
        /// </summary>
        public void UpdateParams()
        {
            if (Parent2DObject != null)
            {
                // Copies the parent's position, depth, effects, scale, rotation and colour once;
                // later parent changes are not followed until UpdateParams runs again.
                Position = Parent2DObject.Position + RelativePosition;
                // Remembered so ResetPosition can return here after Speed has moved the sprite.
                mStartPosition = Position;
                LayerDepth = Parent2DObject.LayerDepth;
                Effects = Parent2DObject.Effects;
                Scale = Parent2DObject.Scale;
                // Update resets Scale to the pulsation base each tick, so the base follows too.
                mBaseScale = Scale;
                Rotation = Parent2DObject.Rotation;
                DefaultColor = Parent2DObject.DefaultColor;
                // An attached animation is removed from the active state's object list, so it is
                // not also updated and drawn there as a standalone object.
                if (DrunkGame.Instance.DrunkGameStateManager.GetActiveState().ContainsObject(this.Name))
                {
                    DrunkGame.Instance.DrunkGameStateManager.GetActiveState().RemoveGameObject(this.Name);
                }
            }
            else
            {
                Position = RelativePosition;
                mStartPosition = Position;
            }

            // A zero position means "not placed", so screen alignment and Offset apply; any other
            // position is kept as given. A copy made before its texture is loaded (Character2D's
            // copy constructor) is aligned by the UpdateParams that LoadContent runs.
            if (Position == Vector2.Zero && FramesList != null)
            {
                //Align object and assign MemberVariables inside the loop
                float alignX = 0;
                float alignY = 0;

                // Uses the strip's grid; a zero FrameSize makes these divisions meaningless.
                int cols = Convert.ToInt32(FramesList.Width / FrameSize.X);
                int rows = Convert.ToInt32(FramesList.Height / FrameSize.Y);

                if (this.Align == HorizontalAlign.Center)
                {
                    // With CenterOrigin the draw origin is the frame centre, so the viewport
                    // centre needs no half-width correction.
                    alignX = DrunkGame.Instance.GraphicsDevice.Viewport.Width / 2;
                    if(!CenterOrigin)
                        alignX -= (FramesList.Width / cols * Scale.X) / 2.0f;
                }

                if (this.Align == HorizontalAlign.Right)
                {
                    alignX = DrunkGame.Instance.GraphicsDevice.Viewport.Width;
                    if (!CenterOrigin)
                        alignX -= (FramesList.Width / cols * Scale.X);
                    else
                        alignX -= FramesList.Width / cols / 2 * Scale.X;
                }

                if (this.Valign == VerticalAlign.Middle)
                {
                    alignY = DrunkGame.Instance.GraphicsDevice.Viewport.Height / 2;
                    if(!CenterOrigin)
                        alignY -= FramesList.Height / rows * Scale.Y / 2.0f;
                }

                if (this.Valign == VerticalAlign.Bottom)
                {
                    alignY = DrunkGame.Instance.GraphicsDevice.Viewport.Height;
                    if (!CenterOrigin)
                        alignY -= FramesList.Height / rows * Scale.Y;
                }

                // Left and Top alignment leave 0, so only Offset positions the sprite on those
                // edges.
                Position = new Vector2(alignX + Offset.X, alignY + Offset.Y);
            }
        }

        /// <summary>
        /// Resets animation draw position placing it to the position this animation was initially initialized.
        /// </summary>
        public void ResetPosition()
        {
            Position = mStartPosition;
        }

        /// <summary>
        /// Unloads all the objects used to draw this animation.
        /// </summary>
        public override void UnloadContent()
        {
            // Content that was never loaded has nothing to dispose.
            if (!IsLoaded) return;
            // The texture belongs to the ContentManager, which may hand it to other animations and
            // to the next LoadContent, so it is only let go here.
            FramesList = null;
            ScriptList.Clear();
            // The frame trigger list is emptied too, so reloading does not bring back frame events
            // unless they are read again.
            OnFrameValues.Clear();
            base.UnloadContent();
        }

        /// <summary>
        /// Fields must be read in exactly the order the content writer wrote them.
        /// </summary>
        public override void ReadContent(ref ContentReader input)
        {
            base.ReadContent(ref input);
            //Copy Animation2D attributes
            Asset = input.ReadString();
            Pulsate = input.ReadBoolean();
            PulsationIntensity = input.ReadSingle();
            Speed = input.ReadVector2();
            StopOnPos = input.ReadVector2();
            SkipOutScreenChecks = input.ReadBoolean();
            RotationIncrement = input.ReadSingle();
            CenterOrigin = input.ReadBoolean();
            RelativePosition = input.ReadVector2();
            FrameSize = input.ReadVector2();
            FramesCount = input.ReadUInt16();
            FramesDuration = input.ReadSingle();
            StillDuration = input.ReadSingle();
            IsLoop = input.ReadBoolean();
            LoopCount = input.ReadInt16();
            IsReverseAnim = input.ReadBoolean();
            HoldAnimation = input.ReadBoolean();
            OnFrameValues = input.ReadObject<List<ushort>>();
            ScriptList = input.ReadObject<List<Script>>();
            // Base fields are read first, so Scale here is the serialized scale that becomes the
            // pulsation base.
            mBaseScale = Scale;
        }

        /// <summary>
        /// Graphic output rendered per each frame update when this object is included into the Scene Graph.
        /// This method receives an object filled with information regarding elapsed time between the last Update cycle.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(ref GameTime gameTime)
        {
            // The origin is computed once, on the first draw, and mCenterOriginComputed only
            // marks that it is done.
            if (CenterOrigin && !mCenterOriginComputed)
            {
                // The centre of one frame: for example a 64 x 32 frame gives an origin of (32, 16).
                mCenterOrigin.X = (int)FrameSize.X / 2;
                mCenterOrigin.Y = (int)FrameSize.Y / 2;
                mCenterOriginComputed = true;
            }
            DrunkGame.Instance.SpriteBatch.Draw(FramesList, Position, mFrameRect, DefaultColor, Rotation, mCenterOrigin, Scale, Effects, LayerDepth);
        }

        /// <summary>
        /// Handles behavior regarding position, animation movement status, and any type of updates made into the object.
        /// This method receives an object filled with information regarding elapsed time between the last Update cycle.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(ref GameTime gameTime)
        {
            // FramesDuration and StillDuration are in milliseconds.
            mTimeSinceLastFrame += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            float duration = 0f;
            // Movement is in pixels per second, scaled by the elapsed seconds.
            if (Speed != Vector2.Zero)
            {
                Vector2 newPosition = Position + (Speed * Convert.ToSingle(gameTime.ElapsedGameTime.TotalSeconds));
                // Without SkipOutScreenChecks the sprite wraps around the screen edges instead of
                // stopping at StopOnPos.
                if (!SkipOutScreenChecks)
                {
                    //Vertical checks
                    if (newPosition.Y > DrunkGame.Instance.GraphicsDevice.Viewport.Height)
                    {
                        newPosition.Y = 0f;
                    }

                    if (newPosition.Y < -FramesList.Height)
                    {
                        newPosition.Y = DrunkGame.Instance.GraphicsDevice.Viewport.Height;
                    }

                    //Horizontal checks
                    if (newPosition.X > DrunkGame.Instance.GraphicsDevice.Viewport.Width * DrunkGame.Instance.SpriteBatch.ScreenDimensions + DrunkGame.Instance.SpriteBatch.TitleSafeOffset.X)
                    {
                        // Re-enters from the left one frame width off-screen, for example a 256 px
                        // strip of 4 frames restarts at -64 plus the title-safe offset.
                        newPosition.X = 0 - (FramesList.Width / FramesCount) + DrunkGame.Instance.SpriteBatch.TitleSafeOffset.X;
                    }

                    if (newPosition.X < 0 - (FramesList.Width / FramesCount) + DrunkGame.Instance.SpriteBatch.TitleSafeOffset.X)
                    {
                        newPosition.X = DrunkGame.Instance.GraphicsDevice.Viewport.Width * DrunkGame.Instance.SpriteBatch.ScreenDimensions + DrunkGame.Instance.SpriteBatch.TitleSafeOffset.X;
                    }
                }
                else
                {
                    //Check positives.
                    if (Speed.Y > 0)
                    {
                        // Clamping each axis toward StopOnPos in the direction of travel means the
                        // target is never overshot.
                        if (newPosition.Y >= StopOnPos.Y)
                        {
                            newPosition.Y = StopOnPos.Y;
                        }
                    }
                    //Check negatives
                    else if (Speed.Y < 0)
                    {
                        if (newPosition.Y <= StopOnPos.Y)
                        {
                            newPosition.Y = StopOnPos.Y;
                        }
                    }

                    //Positives
                    if (Speed.X > 0)
                    {
                        if (newPosition.X >= StopOnPos.X)
                        {
                            newPosition.X = StopOnPos.X;
                        }
                    }
                    //negatives
                    else if (Speed.X < 0)
                    {
                        if (newPosition.X <= StopOnPos.X)
                        {
                            newPosition.X = StopOnPos.X;
                        }
                    }

                }

                // Stop only fires when both axes reach StopOnPos, which requires exact equality
                // after clamping.
                Position = newPosition;
                //Stop animations if reach target point. 
                if (Position.X == StopOnPos.X && Position.Y == StopOnPos.Y)
                {
                    Stop();
                }
            }

            //Update scale reducing acumulated transformations on each update
            Scale = mBaseScale;

            if (Pulsate && PulsationIntensity > 0.0f)
            {
                double timer = gameTime.TotalGameTime.TotalSeconds;
                //Sinusoidal function offset used to display Pulsating effect
                float offset = Convert.ToSingle(Math.Sin(timer * 6) + 1);
                Scale = new Vector2(Scale.X + offset * PulsationIntensity, Scale.Y + offset * PulsationIntensity);
            }

            // Only positive increments rotate; a negative value is ignored.
            if (RotationIncrement > 0f)
            {
                Rotation += (RotationIncrement * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            // StillDuration applies while parked on FramesCount, the position past the last frame.
            if (CurrentFrame == FramesCount && StillDuration > 0.0f)
            {
                duration = StillDuration;
            }
            else
            {
                duration = FramesDuration;
            }
            //Perform frame-cycle based on FramesDuration property
            if (mTimeSinceLastFrame >= duration)
            {
                // Any excess time beyond the duration is discarded rather than carried over.
                mTimeSinceLastFrame = 0.0f; //Reset timer to get precise next cycle
                if (mReverseEnabled)
                    CurrentFrame = (ushort)(CurrentFrame - 1);
                else
                    CurrentFrame = (ushort)(CurrentFrame + 1);
                // Fires after the frame index changes, so listed values refer to the frame just
                // entered, including FramesCount.
                if (OnFrameValues.Count > 0 && OnFrameValues.Contains(CurrentFrame))
                {
                    if (mOnFrameHandler != null)
                        mOnFrameHandler(this, null);
                }

                if (IsLoop)
                {
                    if (LoopCount > 0)//Loop N times
                    {
                        if (IsReverseAnim)//Loop reversed also
                        {
                            // In reverse mode the direction flips at the last real frame, so
                            // FramesCount is never reached.
                            if (CurrentFrame == FramesCount - 1)
                            {
                                mReverseEnabled = true;
                            }
                            if (CurrentFrame == 0)
                            {
                                // A loop counts only after a full forward and backward pass.
                                if (mReverseEnabled)
                                {
                                    mLoopCount++;
                                }
                                if (mLoopCount >= LoopCount)
                                {
                                    mLoopCount = 0;
                                    Stop();
                                }
                                // Resetting here restarts forward play from frame 0.
                                mReverseEnabled = false;
                            }
                        }
                        else//Loop N times but don't reverse animation.
                        {
                            // Reaching FramesCount wraps to 0 and counts one loop; the
                            // StillDuration pause is skipped for looping animations.
                            if (CurrentFrame == FramesCount)
                            {
                                CurrentFrame = 0;
                                mLoopCount++;
                                if (mLoopCount >= LoopCount)
                                {
                                    mLoopCount = 0;
                                    Stop();
                                }
                            }
                        }
                    }
                    else //Loop forever
                    {
                        if (IsReverseAnim)
                        {
                            if (CurrentFrame == FramesCount - 1)
                            {
                                mReverseEnabled = true;
                            }
                            if (CurrentFrame == 0)
                            {
                                mReverseEnabled = false;
                            }
                        }
                        else
                        {
                            if (CurrentFrame == FramesCount)
                            {
                                CurrentFrame = 0;
                            }
                        }
                    }
                }
                else //Non infinite loop
                {
                    if (IsReverseAnim)
                    {
                        // A single reversed play does reach FramesCount, then walks back to 0
                        // before stopping.
                        if (CurrentFrame == FramesCount)
                        {
                            mReverseEnabled = true;
                        }
                        if (CurrentFrame == 0 && mReverseEnabled)
                        {
                            mReverseEnabled = false;
                            Stop();
                        }
                    }
                    else
                    {
                        if (CurrentFrame == FramesCount)
                        {
                            Stop();
                        }
                    }
                }
            }
        }
    }
}
