/*
 * Holds a set of named 2D animations for one character and keeps a separate list of the ones
 * currently active, which Update and Draw walk each frame. PlayAnimation stops and clears every
 * active animation before starting the chosen one. Both StopAnimation overloads and Draw fall back
 * to the "Stand" animation when nothing is left to show. Content arrives through ReadContent, then
 * LoadContent loads each animation not yet loaded, and UnloadContent empties both lists.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrunkLib.Graphics2D
{
	/// <summary>
	/// Character that is being animated
	/// DrunkLib v1.0
	/// </summary>
	public class Character2D : Drunk2DGameObject
	{
		// Constants
		public const string defaultAnimName = "Stand";
		public const int maxAnimCount = 1;

		// Private variables
		private List<Animation2D> animationToPlay;
		private string levelToLoad;
		private List<Animation2D> animList;

		// Constructor
		public Character2D ()
		{
			animationToPlay = new List<Animation2D> ();
			Animations = new List<Animation2D> ();
			ConnectedLevel = String.Empty;
		}

		/// <summary>
		/// Deep-copies each animation and points its Parent2DObject at this copy, so the clone's
		/// animations do not refer back to the original character; UpdateParams then runs over the
		/// new set.
		/// </summary>
		public Character2D (Character2D originalInstance) : base(originalInstance)
		{
			this.ConnectedLevel = originalInstance.ConnectedLevel;
			this.Animations = new List<Animation2D> ();
			this.animationToPlay = new List<Animation2D> ();

			for (ushort i = 0; i < originalInstance.Animations.Count; i++) {
				this.Animations.Add (new Animation2D (originalInstance.Animations [i]));
				this.Animations [i].Parent2DObject = this;
			}

			this.UpdateParams ();

		}

		public string ConnectedLevel {
			get { return levelToLoad; }
			set { levelToLoad = value; }
		}

		[ContentSerializer (CollectionItemName = "Anim")]
		public List<Animation2D> Animations {
			get { return animList; }
			set { animList = value; }
		}

		/// <summary>
		/// Matches by Name and acts on the first match only; an unknown name changes nothing and
		/// leaves the current animations running.
		/// </summary>
		public void PlayAnimation (string animationName)
		{
			foreach (Animation2D anim in Animations) {
				if (anim.Name == animationName) {
					if (animationToPlay.Count >= 1) {
						foreach (Animation2D curAnim in animationToPlay) {
							curAnim.Stop ();
						}
						animationToPlay.Clear ();
					}

					anim.Play ();
					animationToPlay.Add (anim);
					break;

				}
			}
		}

		/// <summary>
		/// The index is a position in Animations; the active set is cleared before the index is
		/// used, and an out-of-range index throws from the List indexer.
		/// </summary>
		public void PlayAnimation (ushort animationIndex)
		{
			if (animationToPlay.Count >= 1) {
				foreach (Animation2D curAnim in animationToPlay) {
					curAnim.Stop ();
				}
				animationToPlay.Clear ();
			}

			Animations [animationIndex].Play ();
			animationToPlay.Add (Animations [animationIndex]);
		}

		public void StopAnimation (Animation2D anim)
		{
			anim.Stop ();
			// An animation with HoldAnimation set is stopped but stays in the active list that
			// Update and Draw walk.
			if (!anim.HoldAnimation) {
				animationToPlay.Remove (anim);
			}
			// When the active list empties, the character falls back to the default animation.
			if (animationToPlay.Count == 0) {
				PlayAnimation (Character2D.defaultAnimName);
			}

		}

		public void StopAnimation (short index)
		{
			animationToPlay [index].Stop ();
			if (!animationToPlay [index].HoldAnimation) {
				animationToPlay.Remove (animationToPlay [index]);
			}
			if (animationToPlay.Count == 0) {
				PlayAnimation (Character2D.defaultAnimName);
			}
		}

		public Animation2D GetAnimation2D (string animName)
		{
			foreach (Animation2D anim in Animations) {
				if (anim.Name == animName) {
					return anim;
				}
			}
			return null;
		}

		public void UpdateParams ()
		{
			foreach (Animation2D anim in Animations) {
				anim.UpdateParams ();
			}
		}

		#region Engine's virtual methods

		public override void Draw (ref GameTime gameTime)
		{
			ushort drawed = 0;
			for (ushort i = 0; i < animationToPlay.Count; i++) {
				if (animationToPlay [i].IsDrawEnabled) {
					animationToPlay [i].Draw (ref gameTime);
					drawed++;
				}
			}

			// Covers both an empty active list and one whose animations all have drawing disabled:
			// the default animation is made the only active one and drawn in the same frame.
			if (drawed == 0) {
				PlayAnimation (Character2D.defaultAnimName);
				GetAnimation2D (Character2D.defaultAnimName).Draw (ref gameTime);
			}
		}

		public override void Update (ref GameTime gameTime)
		{
			for (short i = 0; i < animationToPlay.Count; i++) {
				if (animationToPlay [i].IsUpdateEnabled) {
					animationToPlay [i].Update (ref gameTime);
				}
			}
		}

		public override void LoadContent (ref ContentManager content)
		{
			DrunkLib.Core.DrunkGame.Instance.LoggerClient.Log ("Loading animations of: " + this.Name + " {");
			foreach (Animation2D anim in Animations) {
				if (!anim.IsLoaded) {
					anim.LoadContent (ref content);
				}
			}
			base.LoadContent (ref content);
		}

		public override void UnloadContent ()
		{
			foreach (Animation2D anim in Animations) {
				if (anim.IsLoaded) {
					anim.UnloadContent ();
				}
			}
			// Once Animations is cleared, a later LoadContent finds nothing to load unless
			// ReadContent or the Animations setter supplies a new list.
			this.Animations.Clear ();
			this.animationToPlay.Clear ();
			base.UnloadContent ();
		}

		public override void ReadContent (ref ContentReader input)
		{
			// Base fields are read first, then ConnectedLevel, then the animation list; this order
			// must match how the content was written.
			base.ReadContent (ref input);
			this.ConnectedLevel = input.ReadString ();
			this.Animations = input.ReadObject<List<Animation2D>> ();
		}

		#endregion
	}

}
