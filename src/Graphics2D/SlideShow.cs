/*
 * Runs a timed sequence of background slides with a black fade between them and an optional sound
 * cue per slide. Play, Pause and Stop toggle the playing state. Update advances one millisecond
 * timer that first measures how long a slide has shown and then paces the fade steps, and Draw
 * paints the overlay while a fade runs. Each change of slide raises the overlay to full black,
 * swaps which slide has drawing enabled, lowers it again and then starts the new slide's sound.
 */
using System;
using System.Collections.Generic;
using DrunkLib.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrunkLib.Graphics2D
{
	public class SlideShow
	{
		// Private variables
		private float currentSlideTime = 0f;
		private ushort currentSlide = 0;
		private ushort loopCounter = 0;
		/// <summary>
		/// Alpha of the black overlay, from 0 to 255; it rises while IsFadingOut and falls while
		/// IsFadingIn.
		/// </summary>
		private float transitionAlpha = 0f;
		private Texture2D fadeTexture;
		private Rectangle fadeRect;
		private string name;
		private bool autoPlay;
		private Buttons skipState;
		private Buttons skipSlide;
		private float slideDuration;
		private bool useSfxAsDuration;
		private float transitionTime;
		private bool loopSlideShow;
		private ushort loopCount;
		private List<BackgroundSprite> slideList;
		/// <summary>
		/// Keyed by slide index; the value is the name passed to SoundManager.PlaySFX once that
		/// slide's fade-in finishes.
		/// </summary>
		private Dictionary<int, string> sfxSlideList;
		private bool isPlaying;
		private bool _loaded;
		private bool fadingOut;
		private bool fadingIn;

		// Constructor
		public SlideShow ()
		{
			Name = String.Empty;
			SlideDuration = 0f;
			SlideList = new List<BackgroundSprite> ();
			SoundEffectsList = new Dictionary<int, string> ();
			ResetCurrentSlideTime ();
			ResetCurrentSlide ();
			ResetIsPlaying (false);
			LoopSlideShow = false;
			AutoPlay = false;
			ResetTransitionFadeInState (false);
			ResetTransitionFadeOutState (false);
			LoopCount = 1;
			ResetLoopedCounter ();
			ResetTransitionAlpha ();
			// Milliseconds between alpha steps of 5, so a full fade of 51 steps takes at least 51
			// × 20 = 1020 ms at this default.
			TransitionDuration = 20f;
			ResetIsLoaded (false);
			SkipStateButton = Buttons.Start;
			SkipSlideButton = Buttons.A;
			UseSfxDuration = false;
		}

		#region Public properties

		[ContentSerializer (Optional = true)]
		public string Name {
			get { return name; }
			set { name = value; }
		}

		[ContentSerializer (Optional = true)]
		public bool AutoPlay {
			get { return autoPlay; }
			set { autoPlay = value; }
		}

		[ContentSerializer (Optional = true)]
		public Buttons SkipStateButton {
			get { return skipState; }
			set { skipState = value; }
		}

		[ContentSerializer (Optional = true)]
		public Buttons SkipSlideButton {
			get { return skipSlide; }
			set { skipSlide = value; }
		}

		public float SlideDuration {
			get { return slideDuration; }
			set { slideDuration = value; }
		}

		[ContentSerializer (Optional = true)]
		public bool UseSfxDuration {
			get { return useSfxAsDuration; }
			set { useSfxAsDuration = value; }
		}

		[ContentSerializer (Optional = true)]
		public float TransitionDuration {
			get { return transitionTime; }
			set { transitionTime = value; }
		}

		[ContentSerializer (Optional = true)]
		public bool LoopSlideShow {
			get { return loopSlideShow; }
			set { loopSlideShow = value; }
		}

		[ContentSerializer (Optional = true)]
		public ushort LoopCount {
			get { return loopCount; }
			set { loopCount = value; }
		}

		[ContentSerializer (CollectionItemName = "Slide")]
		public List<BackgroundSprite> SlideList {
			get { return slideList; }
			set { slideList = value; }
		}

		[ContentSerializer (Optional = true)]
		public Dictionary<int, string> SoundEffectsList {
			get { return sfxSlideList; }
			set { sfxSlideList = value; }
		}

		public bool IsPlaying {
			get { return isPlaying; }
		}

		private void ResetIsPlaying (bool state)
		{
			isPlaying = state;
		}

		public bool IsLoaded {
			get { return _loaded; }
		}

		private void ResetIsLoaded (bool state)
		{
			_loaded = state;
		}

		public bool IsFadingOut {
			get { return fadingOut; }
		}

		private void ResetTransitionFadeOutState (bool state)
		{
			fadingOut = state;
		}

		public bool IsFadingIn {
			get { return fadingIn; }
		}

		private void ResetTransitionFadeInState (bool state)
		{
			fadingIn = state;
		}

		#endregion

		public void LoadContent (ref ContentManager content)
		{
			if (IsLoaded) {
				DrunkGame.Instance.LoggerClient.Log ("The SlideShow " + Name + " is already loaded!");
				return;
			} else {
				DrunkGame.Instance.LoggerClient.Log ("Loading SlideShow: " + Name + " {");
				fadeRect = new Rectangle (0, 0,
					DrunkGame.Instance.GraphicsDevice.Viewport.Width,
					DrunkGame.Instance.GraphicsDevice.Viewport.Height);
				fadeTexture = content.Load<Texture2D> ("SpriteSheets/whiteSquare");
				ResetIsLoaded (true);
				// Every slide starts hidden; Play shows the first and each transition shows the
				// next.
				foreach (BackgroundSprite spr in SlideList) {
					spr.IsDrawEnabled = false;
				}
			}
			
		}

		public void UnloadContent ()
		{
			if (!IsLoaded)
				return;
			
			SlideList.Clear ();
			// The texture belongs to the ContentManager, which hands it out again on the next
			// LoadContent, so it is only let go here.
			fadeTexture = null;
			ResetIsLoaded (false);
		}

		public void Play ()
		{
			if (SlideList.Count <= 0 || IsPlaying)
				return;

			ResetIsPlaying (true);
			// A resume after Pause is the same pass; only a start after Stop begins the first.
			if (loopCounter == 0)
				loopCounter++;
			// Whenever alpha is 0, on a fresh start or after a pause taken between fades, the show
			// begins by fading the overlay down from full black; a pause taken mid-fade resumes at
			// its current alpha.
			if (transitionAlpha == 0)
				FadeIn ();
			if (currentSlide == 0 && !SlideList [0].IsDrawEnabled)
				SlideList [0].IsDrawEnabled = true;
		}

		public void Stop ()
		{
			if (!IsPlaying)
				return;

			// currentSlide is not reset here, so a later Play continues from the current slide; it
			// is back at 0 only when the show stopped by running past the last slide.
			ResetCurrentSlideTime ();
			ResetIsPlaying (false);
			ResetLoopedCounter ();
		}

		public void Pause ()
		{
			if (!IsPlaying)
				return;

			ResetIsPlaying (false);
		}

		private void FadeOut ()
		{
			ResetTransitionFadeOutState (true);
			ResetTransitionFadeInState (false);
			transitionAlpha = 0f;
		}

		private void FadeIn ()
		{
			ResetTransitionFadeOutState (false);
			ResetTransitionFadeInState (true);
			transitionAlpha = 255f;
		}

		public void SkipCurrentSlide ()
		{
			if (!IsPlaying || IsFadingOut || IsFadingIn)
				return;

			if (DrunkGame.Instance.SoundManager.SfxCue != null) {
				DrunkGame.Instance.SoundManager.SfxCue.Stop (AudioStopOptions.Immediate);
			}
			SkipToNextSlide ();
		}

		private void SkipToNextSlide ()
		{
			ResetCurrentSlideTime ();
			currentSlide++;
			// Example with 3 slides, LoopSlideShow on and LoopCount 2: Play sets loopCounter to 1,
			// the first wrap from slide 2 makes it 2 and the show goes on, and the second makes it
			// 3 > 2 and Stop runs, so LoopCount is the total number of passes.
			if (currentSlide >= SlideList.Count) {
				currentSlide = 0;
				if (!LoopSlideShow) {
					Stop ();
					return;
				} else {
					loopCounter++;
					if (loopCounter > LoopCount) {
						Stop ();
						return;
					}
				}
			}
			// The slide index already points at the slide to reveal when the fade-out starts;
			// Update swaps the drawing flags once alpha reaches 255.
			FadeOut ();
		}

		private void ResetCurrentSlide ()
		{
			currentSlide = 0;
		}

		private void ResetCurrentSlideTime ()
		{
			currentSlideTime = 0f;
		}

		private void ResetTransitionAlpha ()
		{
			transitionAlpha = 0f;
		}

		private void ResetLoopedCounter ()
		{
			loopCounter = 0;
		}

		public void Update (ref GameTime gameTime)
		{
			if (IsPlaying) {
				currentSlideTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			}

			bool isSlideEnded = currentSlideTime >= SlideDuration;

			// Advances only when not fading. With UseSfxDuration set, a slide that has a sound
			// waits for that cue to finish; a slide without a sound goes on at its duration.
			if ((isSlideEnded || IsFadingOut) && !IsFadingIn && !IsFadingOut) {
				Cue c = DrunkGame.Instance.SoundManager.SfxCue;
				if (c == null) {
					SkipCurrentSlide ();
				} else {
					if (UseSfxDuration) {
						if (SoundEffectsList.ContainsKey (currentSlide)) {
							if (!c.IsPlaying) {
								SkipCurrentSlide ();
							}
						} else {
							SkipCurrentSlide ();
						}
					} else {
						SkipCurrentSlide ();
					}
				}
			}

			// Fade steps reuse the slide timer: each time TransitionDuration ms pass, the timer
			// resets and alpha moves by 5. The XOR requires exactly one fade flag. Because the
			// timer only grows while playing, Pause also freezes a fade.
			if (currentSlideTime >= TransitionDuration && (IsFadingOut ^ IsFadingIn)) {

				currentSlideTime = 0f;

				if (IsFadingOut) {
					transitionAlpha = MathHelper.Clamp (transitionAlpha + 5f, 0f, 255f);
				} else {
					transitionAlpha = MathHelper.Clamp (transitionAlpha - 5f, 0f, 255f);
				}

				if (transitionAlpha >= 255f && IsFadingOut) {
					// At full black the new slide is shown and the one before it hidden; for slide
					// 0 the one before is the last slide, which covers the wrap of a looping show.
					SlideList [currentSlide].IsDrawEnabled = true;
					if (currentSlide > 0)
						SlideList [currentSlide - 1].IsDrawEnabled = false;
					else
						SlideList [SlideList.Count - 1].IsDrawEnabled = false;
					FadeIn ();
				}
				// The fade-in ends at alpha 0, which clears the last fade flag so the timer starts
				// counting display time again, and only now does the slide's sound start.
				if (transitionAlpha <= 0f && IsFadingIn) {
					ResetTransitionFadeInState (false);
					if (SoundEffectsList.ContainsKey (currentSlide))
						DrunkGame.Instance.SoundManager.PlaySFX (SoundEffectsList [currentSlide]);
				}
			}
		}

		public void Draw (ref GameTime gameTime)
		{
			// The alpha of the color sets the overlay's opacity, and tinting the white texture
			// with (0, 0, 0) turns it black; nothing is drawn between fades.
			if (IsFadingOut || IsFadingIn)
				DrunkGame.Instance.SpriteBatch.Draw (
					fadeTexture,
					fadeRect,
					null,
					new Color (0, 0, 0, (int)transitionAlpha),
					0f,
					Vector2.Zero,
					SpriteEffects.None,
					0.01f
				);
		}
	}
}
