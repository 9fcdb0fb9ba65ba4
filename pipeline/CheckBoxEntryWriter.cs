/*
 * Serializes a check box menu entry by writing only the shared entry fields, and names the check
 * box reader and runtime type that load it.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a CheckBoxEntry: check boxes read only the base entry fields.
    /// </summary>
    [ContentTypeWriter]
    public class CheckBoxEntryWriter : ContentTypeWriter<CheckBoxEntry>
    {
        protected override void Write(ContentWriter output, CheckBoxEntry value)
        {
            // Nothing follows the base fields, so any field added to check boxes must be written
            // here and read at the same place by CheckBoxEntryContentReader.
            MenuEntryWriter.WriteFields(output, value);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.CheckBoxEntryContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.CheckBoxEntry, DrunkLib";
        }
    }
}
