using System.Linq;
using Microsoft.Xna.Framework.Content;
using DrunkLib.Graphics2D;

namespace DrunkLib.ContentReaders
{
    public class Drunk2DGameObjectContentReader : ContentTypeReader<Drunk2DGameObject>
    {
        /// <summary>
        /// This is how we read our Drunk2DGameObject from file back in our game code.
        /// </summary>
        /// <returns>A Drunk2DGameObject</returns>
        protected override Drunk2DGameObject Read(ContentReader input, Drunk2DGameObject existingInstance)
        {
            Drunk2DGameObject DrunkObj = new Drunk2DGameObject();
            // The object reads its own fields, so the read order must match the written order.
            DrunkObj.ReadContent(ref input);
            return DrunkObj;
        }
    }
}
