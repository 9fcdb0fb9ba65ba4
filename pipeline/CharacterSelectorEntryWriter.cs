/*
 * Serializes a character-selector entry: the shared entry fields, then the character it shows, the
 * name it is linked to, the pad it belongs to and its draw effects.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a CharacterSelectorEntry in the order CharacterSelectorEntry.ReadContent reads it, after the base entry fields.
    /// </summary>
    [ContentTypeWriter]
    public class CharacterSelectorEntryWriter : ContentTypeWriter<CharacterSelectorEntry>
    {
        protected override void Write(ContentWriter output, CharacterSelectorEntry value)
        {
            MenuEntryWriter.WriteFields(output, value);
            output.Write(value.CharacterName);
            // CharacterName and LinkedTo are two raw writes in a row, so changing their order in
            // only the writer or only the reader would load each value into the wrong field.
            output.Write(value.LinkedTo);
            // PlayerIndex and Effects go through WriteObject, so the reader must use ReadObject
            // for both of them.
            output.WriteObject(value.PlayerIndex);
            output.WriteObject(value.Effects);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.CharacterSelectorEntryContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.CharacterSelectorEntry, DrunkLib";
        }
    }
}
