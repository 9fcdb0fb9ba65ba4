/*
 * Serializes a list box menu entry: the shared entry fields, the horizontal position of its box,
 * its option strings and the asset name of its element.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a ListBoxEntry in the order ListBoxEntry.ReadContent reads it, after the base entry fields.
    /// </summary>
    [ContentTypeWriter]
    public class ListBoxEntryWriter : ContentTypeWriter<ListBoxEntry>
    {
        protected override void Write(ContentWriter output, ListBoxEntry value)
        {
            MenuEntryWriter.WriteFields(output, value);
            output.Write(value.ListBoxPosX);
            // The option list goes through WriteObject while the values on either side are raw
            // writes, so the reader must use ReadObject for this one field.
            output.WriteObject(value.OptionsStringList);
            output.Write(value.ElementAssetName);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.ListBoxEntryContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.ListBoxEntry, DrunkLib";
        }
    }
}
