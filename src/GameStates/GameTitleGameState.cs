/*
 * Title screen state that waits for a Start press from any of the four players. In trial mode it
 * goes straight to NextGameState; otherwise it first starts a load for that player, then waits for
 * the load to complete and for DrunkHelper.msgcount() to reach zero. The title image is drawn at
 * the top-left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DrunkLib.Core;
using Microsoft.Xna.Framework.Input;
using DrunkLib.Util;
using Microsoft.Xna.Framework.GamerServices;

namespace DrunkLib.GameStates
{
    public class GameTitleGameState:DrunkGameState
    {
        /// <summary>
        /// Name of the state to switch to; while it is empty, no switch is requested.
        /// </summary>
        public string NextGameState;

        /// <summary>
        /// Async result of the load started by the first player to press Start; once it is set,
        /// further Start presses do not start another load.
        /// </summary>
        private DrunkAsyncResult m_LoadedData;

        /// <summary>
        /// Set by Start in trial mode and never cleared, so SwitchState is requested every frame
        /// after that.
        /// </summary>
        private bool trialmessg;

        public GameTitleGameState()
        {
            NextGameState = string.Empty;
        }

        public Texture2D GameTitleImage { get; set; }

        public override void Update(ref GameTime gameTime)
        {
            base.Update(ref gameTime);
            // Players are checked in index order, so if several press Start in one frame, the
            // lowest index starts the load.
            for (int i = 0; i < 4; i++)
            {
                if (m_LoadedData == null)
                {
                    if (DrunkGame.Instance.InputHandler.isClicked(Buttons.Start, (PlayerIndex) i))
                    {
                        if (Guide.IsTrialMode)
                        {
                            trialmessg = true;
                        }
                        else
                        {
                            m_LoadedData = DrunkGame.Instance.Load((PlayerIndex) i);
                        }
                    }
                }
            }
            if (trialmessg)
            {
                SwitchState();
            }
            else
            {
                if (m_LoadedData == null)
                {
                    return;
                }
                if (!m_LoadedData.IsCompleted)
                {
                    return;
                }
                // Keeps waiting while DrunkHelper.msgcount() returns more than zero.
                if (DrunkHelper.msgcount() > 0)
                {
                    return;
                }
                SwitchState();
            }
            
        }

        private void SwitchState()
        {
            // With no target set, the title screen stays; a switch already under way is not
            // asked for again.
            if (!string.IsNullOrEmpty(NextGameState) && !DrunkGame.Instance.DrunkGameStateManager.isSwitchingState)
            {
                DrunkGame.Instance.SoundManager.PlaySFX("LeftUpButtonClicked");
                string p = string.Empty;
                DrunkGame.Instance.DrunkGameStateManager.SwitchState(ref NextGameState, ref p);
            }
        }

        public override void Draw(ref GameTime gameTime)
        {
            base.Draw(ref gameTime);
            if (GameTitleImage == null) { return; }
            // Drawn at the origin, untinted and unscaled, at layer depth 0.5.
            DrunkGame.Instance.SpriteBatch.Draw(GameTitleImage, Vector2.Zero, null, Color.White, 0.0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
        }
    }
}
