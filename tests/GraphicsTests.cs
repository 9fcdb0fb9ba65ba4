using System;
using System.Collections.Generic;
using DrunkExample;
using DrunkLib.Core;
using DrunkLib.GameStates;
using DrunkLib.Graphics2D;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrunkLib.Tests
{
    /// <summary>
    /// The Play state's level, sprites, animations and player, the animation update rules, the
    /// profiler, shop items, enum values and events by name.
    /// </summary>
    [Collection("Game")]
    public class GraphicsTests
    {
        /// <summary>From the title (Start) to the menu.</summary>
        internal static void ToMenu(ExampleRunner run)
        {
            if (run.Active == ExampleGame.TitleState)
                run.Press(Buttons.Start);
            run.SwitchTo(ContentEnums.STARTMENU);
            run.Frames(2);
        }

        /// <summary>From the title or the menu to the Play state with the pad: A on the menu's first entry.</summary>
        internal static PlayGameState EnterPlay(ExampleRunner run)
        {
            ToMenu(run);
            MenuTests.Go(run, run.StartMenu, "Play");
            run.Press(Buttons.A);
            run.SwitchTo(ExampleGame.PlayState);
            return (PlayGameState)run.Game.DrunkGameStateManager.GetActiveState();
        }

        /// <summary>The Play state's objects, read again through the library's readers (fresh instances).</summary>
        static List<Drunk2DGameObject> LoadObjects(ExampleRunner run, out ContentManager content)
        {
            content = new ContentManager(run.Game.Services, "Content");
            List<Drunk2DGameObject> objects = content.Load<List<Drunk2DGameObject>>(DrunkGame.LevelsAssetPath + "BarObjects");
            // The sign's reader also puts it in the active state: it stays unloaded there, drawing nothing.
            foreach (Drunk2DGameObject o in objects)
                if (o is Animation2D)
                    o.LoadContent(ref content);
            return objects;
        }

        static void Step(Drunk2DGameObject o, int milliseconds, int times = 1)
        {
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
            for (int i = 0; i < times; i++)
                o.Update(ref time);
        }

        static bool Black(Color c) { return c.R < 20 && c.G < 20 && c.B < 20; }

        [Fact]
        public void PlayLoadsTheLevelPlacesThePlayerAndPlaysItsMusic()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                PlayGameState play = EnterPlay(run);
                Assert.Equal("Bar", play.Level.LevelName);
                DrunkGamePlayer player = run.Game.GamePlayersList[0];
                Assert.Equal("Ninja", player.Character.Name);
                Assert.Equal(play.Level.PlayerPos[0], player.Character.GetAnimation2D("Stand").Position);
                Assert.Equal(play.Level.GamerTagPos[0], player.GamerTagPos);
                Assert.Equal(play.Level.GamerTagImgPos[0], player.GamerTagImgPos);
                Assert.Equal(new Rectangle(0, 0, 1280, 720), play.GetBackgroundSprite("BarBackground").DestRectangle);
                Assert.Equal("LevelMusic", SoundTests.Music(run.Game.SoundManager).Name);
                run.Frames(2);
                // The stretched bar fills the title-safe area; the gamer tag is written at (100, 40).
                Assert.False(Black(run.Pixel(1000, 100)));
                Color[] screen = new Color[1280 * 720];
                run.Game.GraphicsDevice.GetBackBufferData(screen);
                bool white = false;
                for (int x = 150; x < 200 && !white; x++)
                    for (int y = 72; y < 100 && !white; y++)
                        white = screen[y * 1280 + x] == Color.White;
                Assert.True(white, "no gamer tag");
            }
        }

        [Fact]
        public void PlayShowsTheAnimationsTheAlignedSignAndTheCharacter()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                PlayGameState play = EnterPlay(run);
                Animation2D looper = play.GetAnimation2D("Looper"), swinger = play.GetAnimation2D("Swinger");
                Animation2D holder = play.GetAnimation2D("Holder"), mover = play.GetAnimation2D("Mover");
                Animation2D pulser = play.GetAnimation2D("Pulser"), spinner = play.GetAnimation2D("Spinner");
                // Right and bottom, less the offset of 20: 1280 - 64 - 20, 720 - 64 - 20.
                Assert.Equal(new Vector2(1196, 636), play.GetBackgroundSprite("Sign").Position);
                Assert.Equal(new Vector2(640, 360), spinner.Position);
                // The character plays "Win" by name (twice forward and back), then falls back to "Stand".
                Character2D ninja = run.Game.GamePlayersList[0].Character;
                Animation2D stand = ninja.GetAnimation2D("Stand"), win = ninja.GetAnimation2D("Win");
                run.Frames(1);
                Assert.True(stand.IsUpdateEnabled);
                ninja.PlayAnimation("Win");
                run.Frames(2);
                Assert.True(win.IsUpdateEnabled && !stand.IsUpdateEnabled);
                Vector2 scale = pulser.Scale;
                run.Frames(3);
                Assert.NotEqual(scale, pulser.Scale);
                Assert.True(Black(run.Pixel(1170, 640)), "no sign");

                run.RunUntil(() => !mover.IsUpdateEnabled, 200);
                Assert.Equal(mover.StopOnPos, mover.Position);
                // At 0.9 scale inside the title-safe offset (64, 36).
                Assert.True(Black(run.Pixel(64 + 810 + 10, 36 + 540 + 10)), "mover not drawn where it stopped");
                // Looped twice, with its frame event's script played; reversed once; held.
                Assert.False(looper.IsUpdateEnabled || looper.IsDrawEnabled);
                Assert.Equal("FrameSound", run.Game.SoundManager.SfxCue.Name);
                Assert.False(swinger.IsUpdateEnabled || swinger.IsDrawEnabled);
                Assert.True(!holder.IsUpdateEnabled && holder.IsDrawEnabled && mover.IsDrawEnabled);
                Assert.True(spinner.Rotation > 1f && pulser.IsUpdateEnabled);
                run.RunUntil(() => stand.IsUpdateEnabled, 60);
                Assert.False(win.IsUpdateEnabled || win.IsDrawEnabled);

                // The ContentManager keeps its textures for the other owners and for a reload
                // when one owner unloads: the sign, and one of the spin boxes sharing the arrow.
                ContentManager content = run.Game.Content;
                BackgroundSprite sign = play.GetBackgroundSprite("Sign");
                sign.UnloadContent();
                DrunkLib.Menu.DrunkMenu osd = run.Game.DrunkGameStateManager.OSDGameState.MenuScreenManager.Menu;
                osd.GetScreen("System Options").MenuEntries.Find(e => e.Name == "Horizontal").UnloadContent();
                Assert.False(content.Load<Texture2D>("Image\\Backgrounds\\BarSign").IsDisposed);
                Assert.False(content.Load<Texture2D>("Textures/Menu/Arrow").IsDisposed);
                sign.LoadContent(ref content);
                run.Frames(2);
                Assert.True(Black(run.Pixel(1170, 640)), "no sign after its reload");
            }
        }

        [Fact]
        public void AnimationUpdateCountsLoopsReversesStopsOnPositionAndRaisesFrameEvents()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                ContentManager content;
                List<Drunk2DGameObject> objects = LoadObjects(run, out content);
                Animation2D looper = (Animation2D)objects[0], swinger = (Animation2D)objects[1], mover = (Animation2D)objects[5];

                // Two loops of four frames, one event each time frame 2 is entered.
                int events = 0;
                looper.OnFrame += (s, e) => events++;
                Step(looper, 100, 7);
                Assert.True(looper.IsUpdateEnabled);
                Assert.Equal(3, looper.CurrentFrame);
                Step(looper, 100);
                Assert.False(looper.IsUpdateEnabled);
                Assert.Equal(2, events);

                // Forward to the last frame, back to the first, then stopped and hidden.
                List<int> frames = new List<int>();
                for (int i = 0; i < 6; i++)
                {
                    Step(swinger, 100);
                    frames.Add(swinger.CurrentFrame);
                }
                Assert.Equal(new[] { 1, 2, 3, 2, 1, 0 }, frames);
                Assert.False(swinger.IsUpdateEnabled || swinger.IsDrawEnabled);

                // 800 px/s from x 100: clamped at StopOnPos (900) rather than passing it, then held.
                Step(mover, 350, 2);
                Assert.Equal(new Vector2(660, 600), mover.Position);
                Step(mover, 350);
                Assert.Equal(mover.StopOnPos, mover.Position);
                Assert.True(!mover.IsUpdateEnabled && mover.IsDrawEnabled);

                // A character's animations keep the scale UpdateParams gives them from the character.
                Character2D ninja = new Character2D(content.Load<Character2D>(DrunkGame.CharactersAssetPath + "Ninja"));
                ninja.LoadContent(ref content);
                ninja.Scale = new Vector2(0.5f);
                ninja.UpdateParams();
                ninja.PlayAnimation("Win");
                Step(ninja, 100);
                Assert.Equal(new Vector2(0.5f), ninja.GetAnimation2D("Win").Scale);

                // A copy has its own frame events and scripts, and unloading it leaves the shared
                // texture; added to a state beside its original, it is removed under its own key.
                DrunkGameState title = run.Game.DrunkGameStateManager.GetActiveState();
                Animation2D copy = new Animation2D(looper);
                title.AddGameObject(looper, false);
                title.AddGameObject(copy, false);
                title.RemoveGameObject(copy);
                Assert.Same(looper, title.GetAnimation2D("Looper"));
                title.RemoveGameObject(looper);
                copy.LoadContent(ref content);
                copy.UnloadContent();
                Assert.NotEmpty(looper.OnFrameValues);
                Assert.NotEmpty(looper.ScriptList);
                Assert.False(looper.FramesList.IsDisposed);
                content.Unload();
            }
        }

        public class Counter
        {
            public int Calls;
            public void Count(object sender, EventArgs e) { Calls++; }
        }

        [Fact]
        public void ShopItemsLoadFromContentAndEventsBindByName()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                List<DrunkGameItem> items = run.Game.Content.Load<List<DrunkGameItem>>("Items/Shop");
                Assert.Equal(2, items.Count);
                DrunkGameItem jukebox = items[1];
                Assert.Equal("Jukebox", jukebox.Name);
                Assert.Equal("PlaySong", jukebox.EventName);
                Assert.Equal(new Point(1, 0), jukebox.Point);
                Assert.Equal(2, jukebox.Size);
                Assert.Equal(50, jukebox.Cost);
                Assert.False(jukebox.Available);

                Assert.Equal(11, run.Game.GetEnumValues<CharactersNames>().Count);
                Assert.Empty(run.Game.GetEnumValues<Point>());

                // The looper raises OnFrame on frame 2 of each loop.
                ContentManager content;
                Animation2D looper = (Animation2D)LoadObjects(run, out content)[0];
                Counter counter = new Counter();
                run.Game.RegisterEvent(looper, counter, "OnFrame", "Count");
                Step(looper, 100, 4);
                run.Game.UnregisterEvent(looper, counter, "OnFrame", "Count");
                Step(looper, 100, 4);
                Assert.Equal(1, counter.Calls);
                content.Unload();
            }
        }

        [Fact]
        public void TheProfilerMeasuresAFrameAndDumpsThroughTheLoggerAndResets()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                Profile frame = Profile.Get("example-frame");
                using (frame.Measure())
                    run.Frames(1);
                Assert.Equal(1, frame.Sessions);
                Assert.True(frame.MaximumTicks > 0);
                Profile.DumpAndReset();
                Assert.Equal(0, frame.Sessions + frame.MaximumTicks);
            }
        }
    }
}
