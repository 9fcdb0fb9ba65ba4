/*
 * Serializes an animation for the content pipeline. It writes the shared object fields first, then
 * the animation's own settings as raw values, then its frame values and script list through
 * WriteObject. The two runtime names tie the built content to a reader and a type in the DrunkLib
 * assembly.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Graphics2D;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes an Animation2D in the order Animation2D.ReadContent reads it.
    /// </summary>
    [ContentTypeWriter]
    public class Animation2DWriter : ContentTypeWriter<Animation2D>
    {
        protected override void Write(ContentWriter output, Animation2D value)
        {
            // The base fields go first because the reader takes them first; putting them anywhere
            // else would shift every read that follows.
            Drunk2DGameObjectWriter.WriteFields(output, value);
            output.Write(value.Asset);
            output.Write(value.Pulsate);
            output.Write(value.PulsationIntensity);
            output.Write(value.Speed);
            output.Write(value.StopOnPos);
            output.Write(value.SkipOutScreenChecks);
            output.Write(value.RotationIncrement);
            output.Write(value.CenterOrigin);
            output.Write(value.RelativePosition);
            output.Write(value.FrameSize);
            output.Write(value.FramesCount);
            output.Write(value.FramesDuration);
            output.Write(value.StillDuration);
            output.Write(value.IsLoop);
            output.Write(value.LoopCount);
            output.Write(value.IsReverseAnim);
            output.Write(value.HoldAnimation);
            // These two go through WriteObject, not a raw write, so the runtime reader must take
            // them with ReadObject.
            output.WriteObject(value.OnFrameValues);
            output.WriteObject(value.ScriptList);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            // The reader is named by its assembly-qualified name, so renaming or moving
            // Animation2DContentReader means changing this string too.
            return "DrunkLib.ContentReaders.Animation2DContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Graphics2D.Animation2D, DrunkLib";
        }
    }
}
