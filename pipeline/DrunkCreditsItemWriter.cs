/*
 * Serializes one credits line as three raw values: its text, its font name and its font color. It
 * also names the credits item reader and runtime type.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.GameStates;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a DrunkCreditsItem in the order DrunkCreditsItemContentReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class DrunkCreditsItemWriter : ContentTypeWriter<DrunkCreditsItem>
    {
        protected override void Write(ContentWriter output, DrunkCreditsItem value)
        {
            // No markers separate the three values, so the reader takes them by position alone:
            // text, then font name, then color.
            output.Write(value.Text);
            output.Write(value.FontName);
            output.Write(value.FontColor);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.DrunkCreditsItemContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.GameStates.DrunkCreditsItem, DrunkLib";
        }
    }
}
