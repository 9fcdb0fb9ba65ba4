/*
 * Serializes a button menu entry: the shared entry fields, then its selected and unselected asset
 * names, then the two per-player asset collections.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a ButtonEntry in the order ButtonEntry.ReadContent reads it, after the base entry fields.
    /// </summary>
    [ContentTypeWriter]
    public class ButtonEntryWriter : ContentTypeWriter<ButtonEntry>
    {
        protected override void Write(ContentWriter output, ButtonEntry value)
        {
            MenuEntryWriter.WriteFields(output, value);
            output.Write(value.SelectedAsset);
            output.Write(value.UnSelectedAsset);
            // The per-player variants go through WriteObject, unlike the two plain asset names
            // written just before them, so the reader must switch from raw reads to ReadObject
            // here.
            output.WriteObject(value.PlayerIndexBasedSelectedAsset);
            output.WriteObject(value.PlayerIndexBasedUnSelectedAsset);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.ButtonEntryContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.ButtonEntry, DrunkLib";
        }
    }
}
