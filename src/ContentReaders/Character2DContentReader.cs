using System.Linq;
using Microsoft.Xna.Framework.Content;
using DrunkLib.Graphics2D;

namespace DrunkLib.ContentReaders
{
    public class Character2DContentReader : ContentTypeReader<Character2D>
    {

        #region Character2DContentReader extern methods

        /// <summary>
        /// This is how we read our Character2D from file back in our game code.
        /// </summary>
        /// <returns>A Character2D</returns>
        protected override Character2D Read(ContentReader input, Character2D existingInstance)
        {
            Character2D chara = new Character2D();
            chara.ReadContent(ref input);

            // Each animation is pointed back at its character so it can act on the owning object.
            foreach (Animation2D a in chara.Animations)
            {
                a.Parent2DObject = chara;
            }

            // Every loaded character starts in the "idle" animation, so the content must define
            // one.
            chara.PlayAnimation("idle");

            return chara;
        }

        #endregion


    }
}
