using System.Linq;
using Microsoft.Xna.Framework.Content;
using DrunkLib.Graphics2D;

namespace DrunkLib.ContentReaders
{
    public class Animation2DContentReader : ContentTypeReader<Animation2D>
    {

        #region Animation2DContentReader extern methods

        /// <summary>
        /// This is how we read our animations from file back in our game code.
        /// </summary>
        /// <returns>An animation instance</returns>
        protected override Animation2D Read(ContentReader input, Animation2D existingInstance)
        {
            Animation2D anim = new Animation2D();
            // The animation reads its own fields, so the field order must match the order in which
            // they were written.
            anim.ReadContent(ref input);
            return anim;
        }


        #endregion


    }
}
