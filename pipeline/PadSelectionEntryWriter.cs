/*
 * Serializes a pad selection entry: the shared entry fields, then how many pads fit per side,
 * their spacing, three pad asset names, and what happens once both sides are selected.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a PadSelectionEntry in the order PadSelectionEntry.ReadContent reads it, after the base entry fields.
    /// </summary>
    [ContentTypeWriter]
    public class PadSelectionEntryWriter : ContentTypeWriter<PadSelectionEntry>
    {
        protected override void Write(ContentWriter output, PadSelectionEntry value)
        {
            MenuEntryWriter.WriteFields(output, value);
            // All seven fields after the base block are raw writes with no markers, so the reader
            // recovers them by position alone.
            output.Write(value.MaxPadsPerSide);
            output.Write(value.PadsOffset);
            output.Write(value.SelectablePadAssetNamePrefix);
            output.Write(value.PadReadyAssetName);
            output.Write(value.UnsectablePadAssetName);
            // The next-screen flag and its delay are written as a pair at the end of the entry.
            output.Write(value.NextScreenOnBothSelected);
            output.Write(value.NextScreenDelayTime);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.PadSelectionEntryContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.PadSelectionEntry, DrunkLib";
        }
    }
}
