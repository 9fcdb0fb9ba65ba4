using Microsoft.Xna.Framework.Content;
using System.Linq;
using DrunkLib.Menu;

namespace DrunkLib.ContentReaders
{
    public class LabelEntryContentReader : ContentTypeReader<LabelEntry>
    {
        /// <summary>
        /// This is how we read our LabelEntry from file back in our game code.
        /// </summary>
        /// <returns>A LabelEntry instance</returns>
        protected override LabelEntry Read(ContentReader input, LabelEntry existingInstance)
        {
            LabelEntry l = new LabelEntry();
            // The label reads its own fields, in the order they were written.
            l.ReadContent(ref input);
            return l;
        }
    }
}
