using Microsoft.Xna.Framework.Content;
using System.Linq;
using DrunkLib.Menu;

namespace DrunkLib.ContentReaders
{
    public class PadSelectionEntryContentReader : ContentTypeReader<PadSelectionEntry>
    {
        /// <summary>
        /// This is how we read our PadSelectionEntry from file back in our game code.
        /// </summary>
        /// <returns>A PadSelectionEntry instance</returns>
        protected override PadSelectionEntry Read(ContentReader input, PadSelectionEntry existingInstance)
        {
            PadSelectionEntry p = new PadSelectionEntry();
            // The entry reads its own fields, so the read order must match the written order.
            p.ReadContent(ref input);
            return p;
        }
    }
}
