using System.Collections;
using System.IO;
using System.Reflection;
using DrunkExample;
using DrunkLib.Audio;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrunkLib.Tests
{
    /// <summary>
    /// Music, effects, category volumes, volumes as XML and 3D sound at a moving emitter, and the
    /// sound manager's same-cue rule.
    /// </summary>
    [Collection("Game")]
    public class SoundTests
    {
        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>The music cue the manager is playing (it keeps it to itself).</summary>
        internal static Cue Music(DrunkSoundManager sound) { return (Cue)Field(sound, "playingCue"); }

        static float CategoryVolume(DrunkSoundManager sound, string category)
        {
            return ((float[])Field(((AudioEngine)Field(sound, "engine")).GetCategory(category), "_volume"))[0];
        }

        [Fact]
        public void MusicFollowsTheStatesEffectsReplaceEachOtherAndVolumesSaveAsXml()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                DrunkSoundManager sound = run.Game.SoundManager;
                run.Press(Buttons.Start);
                Assert.Equal("LeftUpButtonClicked", sound.SfxCue.Name);
                GraphicsTests.ToMenu(run);
                Cue menu = Music(sound);
                Assert.Equal("MenuMusic", menu.Name);
                // One effect at a time (the placeholder cues last 0.1 s: this one is held by a pause).
                sound.PlaySFX("buy_game");
                Cue effect = sound.SfxCue;
                effect.Pause();
                sound.PlaySFX("item_move");
                Assert.True(effect.IsStopped);
                Assert.Equal("item_move", sound.SfxCue.Name);
                GraphicsTests.EnterPlay(run);
                Assert.Equal("LevelMusic", Music(sound).Name);
                Assert.True(menu.IsStopped);

                // Volumes go to the XACT categories, kept between 0 and 2.
                sound.BgVolume = 3.5f;
                sound.SfxVolume = -1f;
                Assert.Equal(2f, CategoryVolume(sound, General.XACT_Background));
                Assert.Equal(0f, CategoryVolume(sound, General.XACT_SFX));

                string path = Path.Combine(Path.GetTempPath(), "drunklib-sound.xml");
                sound.BgVolume = 0.25f;
                sound.SfxVolume = 0.75f;
                sound.SerializeXML(path);
                sound.BgVolume = 1f;
                sound.SfxVolume = 1f;
                Assert.Same(sound, sound.DeserializeXML(path));
                Assert.Equal(0.25f, sound.BgVolume);
                Assert.Equal(0.75f, CategoryVolume(sound, General.XACT_SFX));
            }
        }

        [Fact]
        public void TheSameMusicKeepsPlayingUnlessAskedToRestartOrStopped()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                DrunkSoundManager sound = run.Game.SoundManager;
                sound.PlayBgMusic("MenuMusic", false);
                Cue title = Music(sound);
                // Not stopped (the placeholder cues last 0.1 s: this one is held by a pause).
                title.Pause();
                sound.PlayBgMusic("MenuMusic", false);
                Assert.Same(title, Music(sound));
                Assert.True(title.IsPaused);

                sound.PlayBgMusic("MenuMusic", true);
                Cue again = Music(sound);
                Assert.NotSame(title, again);

                sound.StopBgMusic();
                Assert.True(again.IsStopped);
                sound.PlayBgMusic("MenuMusic", false);
                Assert.NotSame(again, Music(sound));
            }
        }

        [Fact]
        public void TheEmitterCueFollowsTheMovingEmitterAndIsRecycledWhenItStops()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                PlayGameState play = GraphicsTests.EnterPlay(run);
                run.Frames(1);
                Cue first = play.EmitterCue;
                Vector3 start = play.Emitter.Position;
                run.Frames(1);
                Assert.True(play.Emitter.Position.X > start.X);
                // Placed each frame relative to the listener, at the origin (until it is disposed of).
                run.RunUntil(() => !play.EmitterCue.IsDisposed, 10);
                Assert.Equal(play.Emitter.Position.Length(), play.EmitterCue.GetVariable("Distance"), 3);

                // The short cue stops; the handler disposes of it and the next one reuses its holder.
                run.RunUntil(() => play.EmitterCue != first, 60);
                Assert.True(first.IsDisposed);
                run.Frames(20);
                Assert.Equal(1, ((ICollection)Field(run.Game.Audio, "activeSounds")).Count + ((ICollection)Field(run.Game.Audio, "inactiveSounds")).Count);
            }
        }
    }
}
