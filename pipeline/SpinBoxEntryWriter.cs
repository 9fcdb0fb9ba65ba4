/*
 * Serializes a spin box menu entry: the shared entry fields, the horizontal position of its
 * spinner, its element asset name, and its minimum, maximum, step and current value.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a SpinBoxEntry in the order SpinBoxEntry.ReadContent reads it, after the base entry fields.
    /// </summary>
    [ContentTypeWriter]
    public class SpinBoxEntryWriter : ContentTypeWriter<SpinBoxEntry>
    {
        protected override void Write(ContentWriter output, SpinBoxEntry value)
        {
            MenuEntryWriter.WriteFields(output, value);
            // SpinPosX and ElementAssetName are raw writes directly after the base block.
            output.Write(value.SpinPosX);
            output.Write(value.ElementAssetName);
            // Minimum, maximum, step and value are four raw writes in this order; reordering them
            // in only the writer or only the reader would load each into the wrong field.
            output.Write(value.MinValue);
            output.Write(value.MaxValue);
            output.Write(value.Step);
            // The current value is written last, so the reader takes it after the step.
            output.Write(value.Value);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.SpinBoxEntryContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.SpinBoxEntry, DrunkLib";
        }
    }
}
