using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Core;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a DrunkGameItem in the order DrunkGameItem.ReadContent reads it.
    /// FileAsset is not read by the game, so it is not written.
    /// </summary>
    [ContentTypeWriter]
    public class DrunkItemWriter : ContentTypeWriter<DrunkGameItem>
    {
        protected override void Write(ContentWriter output, DrunkGameItem value)
        {
            output.Write(value.Name);
            output.Write(value.EventName);
            output.WriteObject(value.Point);
            output.Write(value.Size);
            output.Write(value.Cost);
            output.Write(value.Available);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.DrunkItemContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Core.DrunkGameItem, DrunkLib";
        }
    }
}
