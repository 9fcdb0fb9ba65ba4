using System.Linq;
using Microsoft.Xna.Framework.Content;
using DrunkLib.Core;

namespace DrunkLib.ContentReaders
{
    public class DrunkItemContentReader : ContentTypeReader<DrunkGameItem>
    {
        /// <summary>
        /// This is how we read our DrunkGameItem from file back in our game code.
        /// </summary>
        /// <returns>A DrunkGameItem</returns>
        protected override DrunkGameItem Read(ContentReader input, DrunkGameItem existingInstance)
        {
            DrunkGameItem itemDrunk = new DrunkGameItem();
            // The item reads its own fields, so the read order must match the written order.
            itemDrunk.ReadContent(ref input);
            return itemDrunk;
        }
    }
}
