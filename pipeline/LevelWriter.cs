/*
 * Serializes a level: its name, its music, its per-slot player, gamer tag and gamer tag image
 * positions, and its background object.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Core;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a Level in the order LevelContentReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class LevelWriter : ContentTypeWriter<Level>
    {
        protected override void Write(ContentWriter output, Level value)
        {
            output.Write(value.LevelName);
            output.Write(value.BgMusic);
            // Game states index these three position collections by player slot, so a level needs
            // an entry in each one for every slot it is played with.
            output.WriteObject(value.PlayerPos);
            output.WriteObject(value.GamerTagPos);
            output.WriteObject(value.GamerTagImgPos);
            // The background goes through WriteObject, so the writer registered for its actual
            // type serializes it.
            output.WriteObject(value.Background);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.LevelContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Core.Level, DrunkLib";
        }
    }
}
