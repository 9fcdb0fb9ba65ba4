/*
 * Serializes a label menu entry with the shared entry fields alone, and names the label reader and
 * runtime type that load it.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a LabelEntry: labels read only the base entry fields.
    /// </summary>
    [ContentTypeWriter]
    public class LabelEntryWriter : ContentTypeWriter<LabelEntry>
    {
        protected override void Write(ContentWriter output, LabelEntry value)
        {
            // A label's layout is exactly the base entry layout, so any change to
            // MenuEntryWriter.WriteFields changes labels as well.
            MenuEntryWriter.WriteFields(output, value);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.LabelEntryContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.LabelEntry, DrunkLib";
        }
    }
}
