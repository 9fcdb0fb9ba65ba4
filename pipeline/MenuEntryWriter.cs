/*
 * Serializes a plain menu entry. Its static WriteFields is the shared leading block for the
 * button, check box, character selector, label, list box, pad selection and spin box writers. The
 * Write override only calls WriteFields, so a base entry and the start of every derived entry
 * share one layout.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Menu;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a MenuEntry in the order MenuEntry.ReadContent reads it.
    /// </summary>
    [ContentTypeWriter]
    public class MenuEntryWriter : ContentTypeWriter<MenuEntry>
    {
        protected override void Write(ContentWriter output, MenuEntry value)
        {
            WriteFields(output, value);
        }

        /// <summary>
        /// The base entry fields, also written first by the writers of the derived entries.
        /// </summary>
        internal static void WriteFields(ContentWriter output, MenuEntry value)
        {
            // Name, group, text, the flags and the position are raw writes; Align, Valign and
            // ScriptList go through WriteObject. The reader must match each field's kind as well
            // as its place.
            output.Write(value.Name);
            output.Write(value.Group);
            output.Write(value.Text);
            output.Write(value.Enabled);
            output.Write(value.Visible);
            output.Write(value.OnRefreshScreenRemoveMe);
            output.Write(value.Position);
            output.WriteObject(value.Align);
            output.WriteObject(value.Valign);
            output.Write(value.DisabledInTrialMode);
            output.Write(value.HideOnFullGame);
            // ScriptList comes last, directly before each derived entry's own fields, so derived
            // readers must read it before their own values.
            output.WriteObject(value.ScriptList);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.MenuEntryContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Menu.MenuEntry, DrunkLib";
        }
    }
}
