using Microsoft.Xna.Framework.Content;
using System.Linq;
using DrunkLib.Menu;

namespace DrunkLib.ContentReaders
{
    public class CharacterSelectorEntryContentReader : ContentTypeReader<CharacterSelectorEntry>
    {
        /// <summary>
        /// This is how we read our CharacterSelectorEntry from file back in our game code.
        /// </summary>
        /// <returns>A CharacterSelectorEntry instance</returns>
        protected override CharacterSelectorEntry Read(ContentReader input, CharacterSelectorEntry existingInstance)
        {
            CharacterSelectorEntry c = new CharacterSelectorEntry();
            // The entry reads its own fields, so reading must follow the written order.
            c.ReadContent(ref input);
            return c;
        }
    }
}
