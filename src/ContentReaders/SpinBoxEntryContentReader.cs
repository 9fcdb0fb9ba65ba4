using Microsoft.Xna.Framework.Content;
using System.Linq;
using DrunkLib.Menu;

namespace DrunkLib.ContentReaders
{
    public class SpinBoxEntryContentReader : ContentTypeReader<SpinBoxEntry>
    {
        /// <summary>
        /// This is how we read our SpinBoxEntry from file back in our game code.
        /// </summary>
        /// <returns>A SpinBoxEntry instance</returns>
        protected override SpinBoxEntry Read(ContentReader input, SpinBoxEntry existingInstance)
        {
            SpinBoxEntry s = new SpinBoxEntry();
            // The spin box reads its own fields, in the order they were written.
            s.ReadContent(ref input);
            return s;
        }
    }
}
