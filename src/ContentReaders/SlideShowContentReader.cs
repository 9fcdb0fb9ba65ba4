/*
 * Rebuilds a SlideShow from compiled content by reading its settings, sound effects and slides in
 * the order they were written. If AutoPlay is set, the slideshow starts playing before it is
 * handed back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DrunkLib.Graphics2D;

namespace DrunkLib.ContentReaders
{
    public class SlideShowContentReader : ContentTypeReader<SlideShow>
    {
        /// <summary>
        /// This is how we read our slideshow from file back in our game code.
        /// </summary>
        /// <returns>A Slideshow</returns>
        protected override SlideShow Read(ContentReader input, SlideShow existingInstance)
        {
            SlideShow slideShow = new SlideShow();
            slideShow.Name = input.ReadString();
            slideShow.AutoPlay = input.ReadBoolean();
            slideShow.SkipStateButton = input.ReadObject<Buttons>();
            slideShow.SkipSlideButton = input.ReadObject<Buttons>();
            slideShow.SlideDuration = input.ReadSingle();
            slideShow.UseSfxDuration = input.ReadBoolean();
            slideShow.TransitionDuration = input.ReadSingle();
            slideShow.LoopSlideShow = input.ReadBoolean();
            // Read as an unsigned 16-bit value, so the count ranges from 0 to 65535.
            slideShow.LoopCount = input.ReadUInt16();
            // The keys are ints, mapped to the names of the sound effects.
            slideShow.SoundEffectsList = input.ReadObject<Dictionary<int, String>>();
            slideShow.SlideList = input.ReadObject<List<BackgroundSprite>>();                       

            // Playback starts while loading, so a caller gets a slideshow that is already running.
            if (slideShow.AutoPlay) slideShow.Play();
                                    
            return slideShow;
        }
    }
}
