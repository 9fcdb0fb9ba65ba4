using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Graphics2D;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a BackgroundSprite in the order BackgroundSprite.ReadContent reads it.
    /// LinkedTo is not read by the game, so it is not written.
    /// </summary>
    [ContentTypeWriter]
    public class BackgroundSpriteWriter : ContentTypeWriter<BackgroundSprite>
    {
        protected override void Write(ContentWriter output, BackgroundSprite value)
        {
            Drunk2DGameObjectWriter.WriteFields(output, value);
            output.Write(value.OnlyInTrialMode);
            output.Write(value.AssetName);
            output.Write(value.AssetPath);
            output.Write(value.AutoSize);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.BackgroundSpriteContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Graphics2D.BackgroundSprite, DrunkLib";
        }
    }
}
