using System.Linq;
using Microsoft.Xna.Framework.Content;
using DrunkLib.Core;
using DrunkLib.Graphics2D;
using DrunkLib.GameStates;

namespace DrunkLib.ContentReaders
{
    public class BackgroundSpriteContentReader : ContentTypeReader<BackgroundSprite>
    {

        #region Background methods

        /// <summary>
        /// This is how we read our bgsprites from file back in our game code.
        /// </summary>
        /// <returns>A BackgroundSprite.</returns>
        protected override BackgroundSprite Read(ContentReader input, BackgroundSprite existingInstance)
        {
            BackgroundSprite BgSprite = new BackgroundSprite();
            // The fields must be read in the order they were written.
            BgSprite.ReadContent(ref input);
            //This is to prevent from doing a sprite.Update method outside a Play, and possibly outside a Menu Screen.
            DrunkGameState state = DrunkGame.Instance.DrunkGameStateManager.GetActiveState();
            // This registers the sprite with the active state as it loads, so there must be an
            // active state at load time.
            state.AddGameObject(BgSprite, true);
            return BgSprite;            
        }

        #endregion
    }
}
