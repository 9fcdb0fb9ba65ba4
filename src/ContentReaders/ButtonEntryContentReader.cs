using Microsoft.Xna.Framework.Content;
using System.Linq;
using DrunkLib.Menu;

namespace DrunkLib.ContentReaders
{
    public class ButtonEntryContentReader : ContentTypeReader<ButtonEntry>
    {
        /// <summary>
        /// This is how we read our ButtonEntry from file back in our game code.
        /// </summary>
        /// <returns>A ButtonEntry instance</returns>
        protected override ButtonEntry Read(ContentReader input, ButtonEntry existingInstance)
        {
            ButtonEntry b = new ButtonEntry();
            // The entry reads its own fields, in the order they were written.
            b.ReadContent(ref input);
            return b;
        }
    }
}
