/*
 * Game state that plays a slide show loaded by name and switches to NextGameState when the show
 * ends or a player presses its skip-state button. LoadContent loads and starts the show, Update
 * advances it and reads the skip buttons of all four players, and UnloadContent releases it.
 */
#region UsingStatement
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using DrunkLib.Core;
using DrunkLib.Graphics2D;
#endregion

namespace DrunkLib.GameStates
{
    public class SlideShowGameState:DrunkGameState
    {
        private SlideShow m_slidshow;

        public string NextGameState;

        public string SlideShowName;

        /// <summary>
        /// Marked as a Slide state; SlideShowName must be set before LoadContent runs.
        /// </summary>
        public SlideShowGameState()
        {
            StateType = GameStateType.Slide;
            NextGameState = string.Empty;
            SlideShowName = string.Empty;
        }

        public override void LoadContent(ref ContentManager content)
        {
            if (string.IsNullOrEmpty(SlideShowName))
            {
                throw new System.ArgumentException("The SlideShowName of the SlideShow State" +
                                                   " must be set, so we can get a reference to the slide show");
            }
            // The asset path is built by appending the name: "Intro" gives
            // Graphics2D\SlideShows\SlideShowIntro.
            m_slidshow = content.Load<SlideShow>(@"Graphics2D\SlideShows\SlideShow" + SlideShowName);
            m_slidshow.LoadContent(ref content);
            base.LoadContent(ref content);
            // Play is called on every load, so the show restarts whenever the state is loaded
            // again.
            m_slidshow.Play();
        }

        public override void UnloadContent()
        {
            m_slidshow.UnloadContent();
            base.UnloadContent();
        }

        public override void Update(ref GameTime gameTime)
        {
            base.Update(ref gameTime);
            m_slidshow.Update(ref gameTime);
            for (int i = 0; i < 4; i++ )
            {
                // The skip-state and skip-slide buttons come from the loaded show and work only
                // while it is playing.
                if (DrunkGame.Instance.InputHandler.isClicked(m_slidshow.SkipStateButton, (PlayerIndex)i) && m_slidshow.IsPlaying)
                {
                    SwitchState();
                }
                if (DrunkGame.Instance.InputHandler.isClicked(m_slidshow.SkipSlideButton, (PlayerIndex)i) && m_slidshow.IsPlaying)
                {
                    m_slidshow.SkipCurrentSlide();
                }
            }
            // Once the show stops, SwitchState is requested every frame; the manager's SwitchState
            // returns early while isSwitchingState is set.
            if (!m_slidshow.IsPlaying)
            {
                SwitchState();
            }
        }

        private void SwitchState()
        {
            // With no NextGameState, the state stays on screen after the show ends.
            if (!string.IsNullOrEmpty(NextGameState))
            {
                string p = string.Empty;
                DrunkGame.Instance.DrunkGameStateManager.SwitchState(ref NextGameState, ref p);
            }
        }

        public override void Draw(ref GameTime gameTime)
        {
            base.Draw(ref gameTime);
            m_slidshow.Draw(ref gameTime);
            
        }
    }
}
