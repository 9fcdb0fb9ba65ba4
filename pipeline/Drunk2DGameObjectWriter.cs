/*
 * Serializes the base 2D game object. Its static WriteFields is the shared first block for the
 * derived writers, such as those for animations, characters and background sprites. The Write
 * override only calls WriteFields, so a standalone object and the start of a derived one have the
 * same layout.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Graphics2D;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a Drunk2DGameObject in the order Drunk2DGameObject.ReadContent reads it.
    /// </summary>
    [ContentTypeWriter]
    public class Drunk2DGameObjectWriter : ContentTypeWriter<Drunk2DGameObject>
    {
        protected override void Write(ContentWriter output, Drunk2DGameObject value)
        {
            WriteFields(output, value);
        }

        /// <summary>
        /// The base fields, also written first by the writers of the derived types.
        /// </summary>
        internal static void WriteFields(ContentWriter output, Drunk2DGameObject value)
        {
            output.Write(value.Name);
            output.Write(value.Position);
            output.Write(value.Rotation);
            output.Write(value.Scale);
            // SourceRectangle goes through WriteObject, not a raw write, so the reader needs
            // ReadObject for it.
            output.WriteObject(value.SourceRectangle);
            output.Write(value.IsDrawEnabled);
            output.Write(value.IsUpdateEnabled);
            // Effects also goes through WriteObject, between the two raw enable flags and the raw
            // default color.
            output.WriteObject(value.Effects);
            output.Write(value.DefaultColor);
            output.Write(value.LayerDepth);
            output.WriteObject(value.Align);
            output.WriteObject(value.Valign);
            // Adding a field here shifts the data of every writer that calls WriteFields, so all
            // of their readers must read the new field at the same place.
            output.Write(value.Offset);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.Drunk2DGameObjectContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Graphics2D.Drunk2DGameObject, DrunkLib";
        }
    }
}
