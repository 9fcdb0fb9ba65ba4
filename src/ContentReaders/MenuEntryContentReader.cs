using Microsoft.Xna.Framework.Content;
using System.Linq;
using DrunkLib.Menu;

namespace DrunkLib.ContentReaders
{
    public class MenuEntryContentReader : ContentTypeReader<MenuEntry>
    {
        /// <summary>
        /// This is how we read our MenuEntry from file back in our game code.
        /// </summary>
        /// <returns>A MenuEntry instance</returns>
        protected override MenuEntry Read(ContentReader input, MenuEntry existingInstance)
        {
            MenuEntry m = new MenuEntry();
            // The entry reads its own fields, in the order they were written.
            m.ReadContent(ref input);
            return m;
        }
    }
}
