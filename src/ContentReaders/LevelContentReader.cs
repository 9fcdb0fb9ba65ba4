using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using DrunkLib.Core;
using Microsoft.Xna.Framework;
using DrunkLib.Graphics2D;

namespace DrunkLib.ContentReaders
{
    public class LevelContentReader : ContentTypeReader<Level>
    {
        #region GameSceneContentReader members
        /// <summary>
        /// This is how we read our Level from file back in our game code.
        /// </summary>
        /// <returns>A Level</returns>
        protected override Level Read(ContentReader input, Level existingInstance)
        {
            Level l = new Level();
            // The name and music strings come first, then the three position maps, then the
            // background.
            l.LevelName = input.ReadString();
            l.BgMusic = input.ReadString();

            //Default positions
            l.PlayerPos = input.ReadObject<Dictionary<int, Vector2>>();
            l.GamerTagPos = input.ReadObject<Dictionary<int, Vector2>>();
            l.GamerTagImgPos = input.ReadObject<Dictionary<int, Vector2>>();
            // Reading the background runs its reader, which adds it to whichever game state is
            // active at load time.
            l.Background = input.ReadObject<BackgroundSprite>();

            return l;
        }

        #endregion
    }
}
