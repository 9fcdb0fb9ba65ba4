using Microsoft.Xna.Framework.Content;
using DrunkLib.Menu;

namespace DrunkLib.ContentReaders
{
    public class CheckBoxEntryContentReader : ContentTypeReader<CheckBoxEntry>
    {
        /// <summary>
        /// A check box has no data of its own: it reads the base entry fields.
        /// </summary>
        protected override CheckBoxEntry Read(ContentReader input, CheckBoxEntry existingInstance)
        {
            CheckBoxEntry c = new CheckBoxEntry();
            c.ReadContent(ref input);
            return c;
        }
    }
}
