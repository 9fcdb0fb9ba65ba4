using System;
using System.Collections.Generic;
using System.Linq;
using DrunkLib.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Convert = System.Convert;

namespace DrunkLib.Input
{
	/// <summary>
	/// Manage inputs
	/// </summary>
	public class InputManager : GameComponent
	{
		#region Custom members

		//Events
		public event EventHandler<ButtonEventArgs> OnButtonClicked;
		public event EventHandler<ButtonEventArgs> OnButtonPressed;
		public event EventHandler<ButtonEventArgs> OnButtonReleased;

		//Dictionary for rumbling pads
		private Dictionary<PlayerIndex, RumblingPad> rumblingPads;

		//Dictionaries for inputs time managing
		private Dictionary<Buttons, int> padTimeOne;
		private Dictionary<Buttons, int> padTimeTwo;
		private Dictionary<Buttons, int> padTimeThree;
		private Dictionary<Buttons, int> padTimeFour;

		/// <summary>
		/// Mapping gamepad buttons to keyboard keys.
		/// </summary>
		internal readonly static Dictionary<Buttons, Keys> ButtonsMapping = new Dictionary<Buttons, Keys>()
		{
			{Buttons.A, Keys.S},
			{Buttons.B, Keys.D},
			{Buttons.X, Keys.A},
			{Buttons.Y, Keys.W}
		}; 

		private List<Buttons> buffer;

		#endregion

		#region Game Cycle

		/// <summary>
		/// InputManager constructor.
		/// </summary>
		/// <param name="game">Parent game.</param>
		/// <param name="playerIndex">Player index.</param>
		/// <param name="bufferSize">Buffer size</param>
		public InputManager(Game game, PlayerIndex playerIndex, short bufferSize) : base(game)
		{
            PlayerIndex = playerIndex;

			rumblingPads = new Dictionary<PlayerIndex, RumblingPad>();

            buffer = new List<Buttons>(bufferSize);
            
            padTimeOne = new Dictionary<Buttons, int>();
            padTimeTwo = new Dictionary<Buttons, int>();
            padTimeThree = new Dictionary<Buttons, int>();
            padTimeFour = new Dictionary<Buttons, int>();

            base.Game.Components.Add(this);
		}

		public readonly TimeSpan BufferTimeOut = TimeSpan.FromMilliseconds(500);
		public readonly TimeSpan MergeInputTime = TimeSpan.FromMilliseconds(100);


        #endregion


        #region Getters / Setters
         
		/// <summary>
		/// Player index.
		/// </summary>
		public PlayerIndex PlayerIndex { get; set; }

		/// <summary>
		/// GamePad state of 1st GamePad.
		/// </summary>
		public GamePadState GamePadStateOne { get; private set; }

		/// <summary>
		/// GamePad state of 2nd GamePad.
		/// </summary>
		public GamePadState GamePadStateTwo { get; private set; }

		/// <summary>
		/// GamePad state of 3rd GamePad.
		/// </summary>
		public GamePadState GamePadStateThree { get; private set; }

		/// <summary>
		/// GamePad state of 4th GamePad.
		/// </summary>
		public GamePadState GamePadStateFour { get; private set; }

		/// <summary>
		/// Keyboard state.
		/// </summary>
		public KeyboardState KeyboardState { get; private set; }

		/// <summary>
		/// Keyboard state of the last frame.
		/// </summary>
		public KeyboardState lastKeyboardState { get; private set; }

		/// <summary>
		/// GamePad state of 1st GamePad during the last frame.
		/// </summary>
		public GamePadState lastGamePadStateOne { get; private set; }

		/// <summary>
		/// GamePad state of 2nd GamePad during the last frame.
		/// </summary>
		public GamePadState lastGamePadStateTwo { get; private set; }

		/// <summary>
		/// GamePad state of 3rd GamePad during the last frame.
		/// </summary>
		public GamePadState lastGamePadStateThree { get; private set; }

		/// <summary>
		/// GamePad state of 4th GamePad during the last frame.
		/// </summary>
		public GamePadState lastGamePadStateFour { get; private set; }

        public TimeSpan LastInputTime { get; private set; }

		#endregion


		#region Update

		/// <summary>
		/// This method update the class.
		/// </summary>
		/// <param name="gameTime"></param>
		public override void Update(GameTime gameTime)
		{
            lastKeyboardState = KeyboardState;
            lastGamePadStateOne = GamePadStateOne;
            lastGamePadStateTwo = GamePadStateTwo;
            lastGamePadStateThree = GamePadStateThree;
            lastGamePadStateFour = GamePadStateFour;

            GamePadStateOne = GamePad.GetState(PlayerIndex.One);
            GamePadStateTwo = GamePad.GetState(PlayerIndex.Two);
            GamePadStateThree = GamePad.GetState(PlayerIndex.Three);
            GamePadStateFour = GamePad.GetState(PlayerIndex.Four);
            KeyboardState = Keyboard.GetState();

			// This advances the rumble timers, once a frame.
			Update(ref gameTime);

			// PlayerIndex has no member at -1, so this branch only runs when the index was set to
			// -1 by a cast. In that case every player is processed each frame; otherwise only the
			// configured one is.
			if (Convert.ToInt32(PlayerIndex) == -1)
			{
				// MonoGame's PlayerIndex goes on to Eight; the four pads read here are XNA's.
				foreach (var playerIndex in DrunkGame.Instance.GetEnumValues<PlayerIndex>().Where(p => p <= PlayerIndex.Four))
				{
					Update(ref gameTime, playerIndex);
				}
			}
			else
			{
				Update(ref gameTime,PlayerIndex);
			}

			base.Update(gameTime);
		}

		private void Update(ref GameTime gameTime, PlayerIndex playerIndex)
		{
            var time = gameTime.TotalGameTime;
            var dt = time - LastInputTime;

            // The sequence buffer is dropped after 500 ms without a click.
            if (dt > BufferTimeOut)
            {
                buffer.Clear();
            }

			var buttonEventArgs = new ButtonEventArgs(playerIndex);
			// Player One's states and timer table are the default. An index that matches none of
			// the checks below therefore reads pad one.
			var lastGamePadState = lastGamePadStateOne;
			var gamePadState = GamePadStateOne;

		    var pad = padTimeOne;
            if (playerIndex == PlayerIndex.Two)
            {
                lastGamePadState = lastGamePadStateTwo;
                gamePadState = GamePadStateTwo;

                pad = padTimeTwo;
            }
            if (playerIndex == PlayerIndex.Three)
            {
                lastGamePadState = lastGamePadStateThree;
                gamePadState = GamePadStateThree;

                pad = padTimeThree;
            }
            if (playerIndex == PlayerIndex.Four)
            {
                lastGamePadState = lastGamePadStateFour;
                gamePadState = GamePadStateFour;

                pad = padTimeFour;
            }


			// pad holds how long each button has been held, in milliseconds, for this player. It
			// is reset to 0 when the button is up or after a click is reported.
			foreach (var button in DrunkGame.Instance.GetEnumValues<Buttons>())
			{
				if (!pad.ContainsKey(button))
					pad[button] = 0;
				if (gamePadState.IsButtonDown(button))
					pad[button] += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
				// A click is a release that comes after a hold of at most 400 ms. For example, at
				// about 16 ms per frame the button must be released within roughly 25 frames; a
				// longer hold is ignored and its counter is simply reset.
				if (lastGamePadState.IsButtonDown(button) && gamePadState.IsButtonUp(button) && pad[button] <= 400) //Button clicked
				{
					buttonEventArgs.AddButton(button);
					buffer.Add(button);
					LastInputTime = time;
					pad[button] = 0;
				}
				if (gamePadState.IsButtonUp(button))
					pad[button] = 0;
			}

			// The event fires once per frame with every button clicked on that frame. It only
			// fires for devices reporting GamePadType.GamePad, so other controller types never
			// raise it.
			if (OnButtonClicked != null && buttonEventArgs.ButtonsList.Count > 0 && GamePad.GetCapabilities(playerIndex).GamePadType == GamePadType.GamePad)
				OnButtonClicked(this, buttonEventArgs);
		}

        #endregion


        #region Detection Methods

        #region Rumble

        /// <summary>
        /// This method rumbles a specified pad.
        /// </summary>
        /// <param name="leftValue">Left value.</param>
        /// <param name="rightValue">Right value.</param>
        /// <param name="duration">Duration.</param>
        /// <param name="index">Index.</param>
        public void Vibrate(float leftValue, float rightValue, float duration, PlayerIndex index)
        {
            // A zero request on both motors is ignored rather than treated as a stop. To cut a
            // rumble early you must call GamePad.SetVibration directly.
            if (leftValue == 0 && rightValue == 0)
                return;

            // A pad that is disconnected or lacks either motor is silently skipped.
            if (!GamePad.GetState(index).IsConnected)
                return;

            GamePadCapabilities pad = GamePad.GetCapabilities(index);
            if (!pad.HasLeftVibrationMotor)
                return;

            if (!pad.HasRightVibrationMotor)
                return;

            // Only one vibration per pad at a time. A new request is dropped until the current one
            // expires; it does not replace it.
            if (rumblingPads.ContainsKey(index)) //On évite de faire vibrer une manette qui est déjà en train de vibrer.
                return;

            RumblingPad rumblingPad = new RumblingPad();
            rumblingPad.PadIndex = index;
            rumblingPad.VibrationTime = duration;
            // Motor strengths are clamped to 0..1 before use. Duration is not clamped, so zero or
            // a negative value stops the rumble on the next update.
            rumblingPad.MotorsAmount = new Vector2(MathHelper.Clamp(leftValue, 0, 1), MathHelper.Clamp(rightValue, 0, 1));
            GamePad.SetVibration(index, rumblingPad.MotorsAmount.X, rumblingPad.MotorsAmount.Y);

            rumblingPads.Add(index, rumblingPad);
        }

        /// <summary>
        /// Ends each vibration once its accumulated milliseconds exceed its duration. Motors are
        /// stopped first, and expired pads are removed only after the loop, because a Dictionary
        /// can't be changed while it is being enumerated.
        /// </summary>
        private void Update(ref GameTime gameTime) //On gère la vibration des manettes
        {
            if (rumblingPads.Count <= 0)
                return;

            List<PlayerIndex> expiredPads = new List<PlayerIndex>();
            foreach (KeyValuePair<PlayerIndex, RumblingPad> rumblingPad in rumblingPads)
            {
                rumblingPad.Value.ElapsedVibrationTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (rumblingPad.Value.ElapsedVibrationTime > rumblingPad.Value.VibrationTime)
                {
                    GamePad.SetVibration(rumblingPad.Key, 0, 0);
                    expiredPads.Add(rumblingPad.Key);
                }
            }

            foreach (PlayerIndex expiredPad in expiredPads)
            {
                rumblingPads.Remove(expiredPad);
            }
        }

        #endregion

        #region Is Clicked

        /// <summary>
        /// This method returns true if a specified key is released during the last frame and pressed during the current frame.
        /// </summary>
        /// <param name="k">Keyboard key.</param>
        public bool isClicked(Keys k)
        {
            // Every query below empties the move buffer as a side effect. Calling isClicked,
            // isPressed or isReleased between inputs and Matches makes Matches fail.
            buffer.Clear();

            // A click here means up last frame and down this frame, which is the moment of
            // pressing. This differs from OnButtonClicked, which fires on release.
            return (lastKeyboardState.IsKeyUp(k) && KeyboardState.IsKeyDown(k));
        }

        /// <summary>
        /// This method returns true if a specified button is released during the last frame and pressed during the current frame.
        /// </summary>
        /// <param name="b">Gamepad button.</param>
        /// <param name="index">Player index.</param>
        public bool isClicked(Buttons b, PlayerIndex index)
        {
            buffer.Clear();

            // Non-GamePad devices always read as not clicked, not pressed and not released. This
            // applies to isPressed and isReleased as well.
            if (GamePad.GetCapabilities(index).GamePadType != GamePadType.GamePad)
            {
                return false;
            }

            if (index == PlayerIndex.One)
            {
                return (lastGamePadStateOne.IsButtonUp(b) && GamePadStateOne.IsButtonDown(b));
            }
            if (index == PlayerIndex.Two)
            {
                return (lastGamePadStateTwo.IsButtonUp(b) && GamePadStateTwo.IsButtonDown(b));
            }
            if (index == PlayerIndex.Three)
            {
                return (lastGamePadStateThree.IsButtonUp(b) && GamePadStateThree.IsButtonDown(b));
            }
            if (index == PlayerIndex.Four)
            {
                return (lastGamePadStateFour.IsButtonUp(b) && GamePadStateFour.IsButtonDown(b));
            }

            // Reached only for index values outside One to Four.
            return false;
        }

        #endregion

        #region Is Pressed

        /// <summary>
        /// This method returns true if a specified key is pressed.
        /// </summary>
        /// <param name="k">Keybord key.</param>
        public bool isPressed(Keys k)
        {
            buffer.Clear();

            return (KeyboardState.IsKeyDown(k));
        }

        /// <summary>
        /// This method returns true if a specified button is pressed.
        /// </summary>
        /// <param name="b">Gamepad button.</param>
        /// <param name="index">Player index.</param>
        public bool isPressed(Buttons b, PlayerIndex index)
        {
            buffer.Clear();

            if (GamePad.GetCapabilities(index).GamePadType != GamePadType.GamePad)
            {
                return false;
            }

            if (index == PlayerIndex.One)
            {
                return (GamePadStateOne.IsButtonDown(b));
            }
            if (index == PlayerIndex.Two)
            {
                return (GamePadStateTwo.IsButtonDown(b));
            }
            if (index == PlayerIndex.Three)
            {
                return (GamePadStateThree.IsButtonDown(b));
            }
            if (index == PlayerIndex.Four)
            {
                return (GamePadStateFour.IsButtonDown(b));
            }

            return false;
        }

        #endregion

        #region Is Released

        /// <summary>
        /// This method returns true if a specified key is released.
        /// </summary>
        /// <param name="k">Keybord key.</param>
        public bool isReleased(Keys k)
        {
            buffer.Clear();

            return (KeyboardState.IsKeyUp(k));
        }

        /// <summary>
        /// This method returns true if a specified button is released.
        /// </summary>
        /// <param name="b">Gamepad button.</param>
        /// <param name="index">Player index.</param>
        public bool isReleased(Buttons b, PlayerIndex index)
        {
            buffer.Clear();

            if (GamePad.GetCapabilities(index).GamePadType != GamePadType.GamePad)
            {
                return false;
            }

            if (index == PlayerIndex.One)
            {
                return (GamePadStateOne.IsButtonUp(b));
            }
            if (index == PlayerIndex.Two)
            {
                return (GamePadStateTwo.IsButtonUp(b));
            }
            if (index == PlayerIndex.Three)
            {
                return (GamePadStateThree.IsButtonUp(b));
            }
            if (index == PlayerIndex.Four)
            {
                return (GamePadStateFour.IsButtonUp(b));
            }

            return false;
        }

        #endregion

        #endregion

        #region Moves Detection

        /// <summary>
        /// Returns true when the newest entries of the buffer equal the move's sequence, compared
        /// from the end backwards. For example, buffer [X, A, B] matches sequence [A, B] but not
        /// [X, B]. An empty sequence always matches.
        /// </summary>
        public bool Matches(Move move)
        {
            // A buffer shorter than the sequence cannot match. This also keeps the index
            // buffer.Count - i from going negative.
            if (buffer.Count < move.Sequence.Length)
                return false;

            for (int i = 1; i <= move.Sequence.Length; i++)
            {
                if (buffer[buffer.Count - i] != move.Sequence[move.Sequence.Length - i])
                {
                    return false;
                }
            }

            // A full move consumes the buffer so it can't match again on the next frame. A
            // sub-move leaves it intact so a longer move ending with the same buttons can still
            // match.
            if (!move.IsSubMove)
            {
                buffer.Clear();
            }

            return true;
        }

        #endregion
    }

	/// <summary>
	/// A named button sequence to look for in the input buffer. The last element is the most recent
	/// press.
	/// </summary>
	public class Move
	{
		public string Name;
		public Buttons[] Sequence;
		/// <summary>
		/// When true, a successful Matches does not clear the buffer.
		/// </summary>
		public bool IsSubMove = false;

		public Move(string name, params Buttons[] sequence)
		{
			Name = name;
			Sequence = sequence;
		}
	}

	/// <summary>
	/// Bookkeeping for one pad's timed vibration, kept by InputManager until the elapsed time
	/// passes the duration.
	/// </summary>
	public class RumblingPad
	{
		private PlayerIndex padIndex;
		private Vector2 motorsAmount;
		private float vibrationTime;
		private int elapsedVibrationTime;

		/// <summary>
		/// RumblingPad default constructor.
		/// </summary>
		public RumblingPad()
		{
			PadIndex = PlayerIndex.One;
			VibrationTime = 0;
			ElapsedVibrationTime = 0;
			MotorsAmount = Vector2.Zero;
		}

		public PlayerIndex PadIndex
		{
			get { return padIndex; }
			set { padIndex = value; }
		}

		public Vector2 MotorsAmount
		{
			get { return motorsAmount; }
			set { motorsAmount = value; }
		}

		/// <summary>
		/// Duration in milliseconds, compared against ElapsedVibrationTime.
		/// </summary>
		public float VibrationTime
		{
			get { return vibrationTime; }
			set { vibrationTime = value; }
		}

		/// <summary>
		/// Accumulated whole milliseconds since the vibration started.
		/// </summary>
		public int ElapsedVibrationTime
		{
			get { return elapsedVibrationTime; }
			set { elapsedVibrationTime = value; }
		}
	}
}
