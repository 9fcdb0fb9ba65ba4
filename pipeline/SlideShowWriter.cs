/*
 * Serializes a slide show: its name, play and skip settings, timing and looping, then its sound
 * effects and slides.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using DrunkLib.Graphics2D;

namespace DrunkLib.Pipeline
{
    /// <summary>
    /// Writes a SlideShow in the order SlideShowContentReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class SlideShowWriter : ContentTypeWriter<SlideShow>
    {
        protected override void Write(ContentWriter output, SlideShow value)
        {
            output.Write(value.Name);
            output.Write(value.AutoPlay);
            // The two skip buttons go through WriteObject, so the reader uses ReadObject for them
            // and raw reads for the values after them.
            output.WriteObject(value.SkipStateButton);
            output.WriteObject(value.SkipSlideButton);
            // The UseSfxDuration flag sits between the two durations, so the reader must not read
            // SlideDuration and TransitionDuration as an adjacent pair.
            output.Write(value.SlideDuration);
            output.Write(value.UseSfxDuration);
            output.Write(value.TransitionDuration);
            output.Write(value.LoopSlideShow);
            output.Write(value.LoopCount);
            // The sound effects list and the slide list come last, both through WriteObject,
            // sounds first.
            output.WriteObject(value.SoundEffectsList);
            output.WriteObject(value.SlideList);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "DrunkLib.ContentReaders.SlideShowContentReader, DrunkLib";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "DrunkLib.Graphics2D.SlideShow, DrunkLib";
        }
    }
}
