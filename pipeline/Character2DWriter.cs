/*
 * Serializes a character: the shared object fields, the name of its connected level, and its
 * animation collection.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Graphics2D;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a Character2D in the order Character2D.ReadContent reads it.
    /// </summary>
    [ContentTypeWriter]
    public class Character2DWriter : ContentTypeWriter<Character2D>
    {
        protected override void Write(ContentWriter output, Character2D value)
        {
            Drunk2DGameObjectWriter.WriteFields(output, value);
            output.Write(value.ConnectedLevel);
            // The animations go through WriteObject, so each element is handed to the writer
            // registered for its type and read back by the matching reader.
            output.WriteObject(value.Animations);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.Character2DContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Graphics2D.Character2D, DrunkLib";
        }
    }
}
