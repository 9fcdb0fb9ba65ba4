/*
 * Promo screen owned by the manager. In trial mode, X from player one or two plays a click and
 * calls BuyTheGame for that player, and B from either player calls ExitGame. PromoImage is set by
 * the manager's LoadContent and drawn at the top-left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrunkLib.Core;
using Microsoft.Xna.Framework.GamerServices;
using DrunkLib.Input;

namespace DrunkLib.GameStates
{
    public class PromoGameState:DrunkGameState
    {
        public PromoGameState()
        {
            
        }

        public Texture2D PromoImage { get; set; }

        public override void Update(ref GameTime gameTime)
        {
            base.Update(ref gameTime);
            // Only players One and Two are checked; the buy prompt runs only in trial mode, so X
            // does nothing in the full game.
            if (DrunkGame.Instance.InputHandler.isClicked(Buttons.X, PlayerIndex.One))
            {
                if (Guide.IsTrialMode)
                {
                    DrunkGame.Instance.SoundManager.PlaySFX("LeftUpButtonClicked");
                    ButtonEventArgs bea = new ButtonEventArgs(PlayerIndex.One);
                    DrunkScriptList.Instance.BuyTheGame(null, bea);
                }
            }
            if (DrunkGame.Instance.InputHandler.isClicked(Buttons.X, PlayerIndex.Two))
            {
                if (Guide.IsTrialMode)
                {
                    DrunkGame.Instance.SoundManager.PlaySFX("LeftUpButtonClicked");
                    ButtonEventArgs bea = new ButtonEventArgs(PlayerIndex.Two);
                    DrunkScriptList.Instance.BuyTheGame(null, bea);
                }
            }
            // B works in any mode and exits through the script list with no sender or arguments.
            if (DrunkGame.Instance.InputHandler.isClicked(Buttons.B, PlayerIndex.One) || DrunkGame.Instance.InputHandler.isClicked(Buttons.B, PlayerIndex.Two))
            {
                DrunkGame.Instance.SoundManager.PlaySFX("LeftUpButtonClicked");
                DrunkScriptList.Instance.ExitGame(null, null);
            }
        }

        public override void Draw(ref GameTime gameTime)
        {
            base.Draw(ref gameTime);
            // Nothing is drawn until PromoImage is set.
            if (PromoImage == null) { return; }
            DrunkGame.Instance.SpriteBatch.Draw(PromoImage, Vector2.Zero, null, Color.White, 0.0f, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);
        }

        
    }
}
