using Microsoft.Xna.Framework.Content;
using System.Linq;
using DrunkLib.Menu;

namespace DrunkLib.ContentReaders
{
    public class ListBoxEntryContentReader : ContentTypeReader<ListBoxEntry>
    {
        /// <summary>
        /// This is how we read our ListBoxEntry from file back in our game code.
        /// </summary>
        /// <returns>A ListBoxEntry instance</returns>
        protected override ListBoxEntry Read(ContentReader input, ListBoxEntry existingInstance)
        {
            ListBoxEntry l = new ListBoxEntry();
            // The list box reads its own fields, so the read order must match the written order.
            l.ReadContent(ref input);
            return l;
        }
    }
}
