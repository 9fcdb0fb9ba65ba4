using System;
using System.Collections.Generic;
using DrunkExample;
using DrunkLib.GameStates;
using DrunkLib.Graphics2D;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrunkLib.Tests
{
    /// <summary>
    /// Start and frame, state switching, the title screen (trial), slide show, credits, promo and
    /// purchase, driven through the example with the pad.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        static bool IsGrey(Color c) { return c.R > 100 && c.R < 160 && c.G == c.R && c.B == c.R; }

        /// <summary>From the main menu: moves down to the named entry, then A.</summary>
        static void Choose(ExampleRunner run, string entry)
        {
            run.SwitchTo(ContentEnums.STARTMENU);
            run.Frames(2);
            MenuTests.Go(run, run.StartMenu, entry);
            run.Press(Buttons.A);
        }

        [Fact]
        public void FirstStateIsDrawnInsideTheTitleSafeAreaWithTheOverlay()
        {
            using (ExampleRunner run = new ExampleRunner(true))
            {
                Assert.Equal(ExampleGame.TitleState, run.Active);
                run.Game.Output.Push("console line");
                // A long line is wrapped, its parts joined by the font's '¬'.
                run.Game.Output.Print(string.Join(" ", System.Linq.Enumerable.Repeat("console", 20)));
                run.Frames(2);
                // At the default 0.9 scale on 1280x720 the title picture starts at (64, 36).
                Assert.True(IsGrey(run.Pixel(66, 38)));
                Assert.Equal(Color.Black, run.Pixel(62, 38));
                Assert.Equal(Color.Black, run.Pixel(66, 34));
                run.Screenshot("/tmp/overlay.png");
                Color[] screen = run.Capture();
                bool red = false, violet = false;
                // The FPS text sits at the top centre, moved into the safe area like everything.
                for (int y = 36; y < 60; y++)
                    for (int x = 640; x < 760; x++)
                        red |= screen[y * 1280 + x].R > 150 && screen[y * 1280 + x].G < 80;
                // The console lines start at a twentieth of the screen, placed in the safe area.
                for (int y = 70; y < 90; y++)
                    for (int x = 122; x < 240; x++)
                        violet |= screen[y * 1280 + x].B > 150 && screen[y * 1280 + x].G < 100;
                Assert.True(red, "no FPS text");
                Assert.True(violet, "no console text");
            }
        }

        [Fact]
        public void SwitchFadesThroughTheLoadingScreenAndRestoresTheVolumes()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                // Trial: Start goes on at once.
                Assert.True(Guide.IsTrialMode);
                run.Press(Buttons.Start);
                Assert.True(run.Game.DrunkGameStateManager.isSwitchingState);
                // The loading picture rises from dark to grey.
                run.RunUntil(() => run.Pixel(640, 500).R > 0);
                Assert.True(run.Pixel(640, 500).R < 100);
                run.RunUntil(() => run.Game.SoundManager.BgVolume < 0.5f);
                // The only unlocked character's loading screen covers the screen.
                run.RunUntil(() => IsGrey(run.Pixel(640, 500)));
                run.SwitchTo(ContentEnums.STARTMENU);
                Assert.Equal(1f, run.Game.SoundManager.BgVolume);
                Assert.Equal(1f, run.Game.SoundManager.SfxVolume);
                Assert.False(run.Game.DrunkGameStateManager.GetState(ExampleGame.TitleState).IsActive);

                // Leaving the menu plays its exit animations first.
                Choose(run, "Credits");
                Assert.True(run.StartMenu.AdditionalMenuElements["Fireworks"].IsUpdateEnabled);
                run.SwitchTo(ExampleGame.CreditsState);
            }
        }

        [Fact]
        public void SlideShowSkipsSlidesWithAAndTheStateWithStart()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                run.Press(Buttons.Start);
                Choose(run, "SlideShow");
                run.SwitchTo(ExampleGame.SlideShowState);
                DrunkGameState slides = run.Game.DrunkGameStateManager.GetActiveState();
                // The first slide's sound plays once it has faded in.
                run.RunUntil(() => run.Game.SoundManager.SfxCue != null && run.Game.SoundManager.SfxCue.Name == "SlideSound");
                Assert.True(slides.GetBackgroundSprite("Slide1").IsDrawEnabled);
                run.Press(Buttons.A);
                run.RunUntil(() => slides.GetBackgroundSprite("Slide2").IsDrawEnabled);
                Assert.False(slides.GetBackgroundSprite("Slide1").IsDrawEnabled);
                run.Frames(5);
                run.Press(Buttons.Start);
                run.SwitchTo(ContentEnums.STARTMENU);
            }
        }

        [Fact]
        public void SlideShowLoopsItsPassesThroughAPauseAndGoesOnPastSlidesWithoutASound()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                ContentManager content = new ContentManager(run.Game.Services, "Content");
                SlideShow show = content.Load<SlideShow>(@"Graphics2D\SlideShows\SlideShowIntro");
                // Two passes, waiting for the slides' sounds: they have none, though a cue exists.
                show.LoopSlideShow = true;
                show.LoopCount = 2;
                show.UseSfxDuration = true;
                show.SoundEffectsList.Clear();
                show.LoadContent(ref content);
                run.Game.SoundManager.PlaySFX("SlideSound");
                // A pause and a resume stay in the first pass.
                show.Play();
                show.Pause();
                show.Play();
                GameTime step = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));
                int firstSlideAgain = 0;
                bool firstShown = true;
                for (int i = 0; i < 2000 && show.IsPlaying; i++)
                {
                    show.Update(ref step);
                    if (show.SlideList[0].IsDrawEnabled && !firstShown)
                        firstSlideAgain++;
                    firstShown = show.SlideList[0].IsDrawEnabled;
                }
                Assert.False(show.IsPlaying);
                Assert.Equal(1, firstSlideAgain);
                // Unloaded, it leaves the fade texture to the ContentManager for the next load.
                show.UnloadContent();
                Assert.False(content.Load<Texture2D>("SpriteSheets/whiteSquare").IsDisposed);
                content.Unload();
            }
        }

        [Fact]
        public void SlideShowAndCreditsRunOnToTheirNextState()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                run.Press(Buttons.Start);
                Choose(run, "SlideShow");
                run.SwitchTo(ExampleGame.SlideShowState);
                run.SwitchTo(ContentEnums.STARTMENU);

                Choose(run, "Credits");
                run.SwitchTo(ExampleGame.CreditsState);
                run.Frames(10);
                run.Screenshot("/tmp/credits.png");
                // The title's larger font puts the smaller line under it at the title's height.
                List<DrunkCreditsItem> lines = run.Game.Content.Load<List<DrunkCreditsItem>>("RawData/Texts/CreditsText");
                float title = run.Game.Content.Load<SpriteFont>("Fonts/Credits").MeasureString(lines[0].Text).Y;
                Assert.Equal(title, lines[1].Position.Y - lines[0].Position.Y, 2);
                // Holding A speeds the lines up; the menu follows the last line. The lines pass
                // under the black bar over the top margin (36 px at the 0.9 scale).
                run.Pad.Press(Buttons.A);
                bool marginBlack = true;
                run.RunUntil(() =>
                {
                    Color[] screen = run.Capture();
                    for (int i = 0; i < 36 * 1280; i++)
                        marginBlack &= screen[i] == Color.Black;
                    return run.Game.DrunkGameStateManager.isSwitchingState;
                });
                Assert.True(marginBlack);
                run.SwitchTo(ContentEnums.STARTMENU);
                run.Pad.Release(Buttons.A);
            }
        }

        [Fact]
        public void LeavingInTrialGoesToThePromoWhereXOpensTheMarketAndBExits()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                run.Press(Buttons.Start);
                Choose(run, "Exit");
                run.SwitchTo(LangResource.PromoState);
                Assert.False(run.ExitRequested);
                run.Pad.Press(Buttons.X);
                run.RunUntil(() => Guide.IsVisible, 10);
                run.Pad.Release(Buttons.X);
                run.RunUntil(() => !Guide.IsVisible, 10);
                Assert.True(Guide.IsTrialMode);
                Assert.Equal(LangResource.PromoState, run.Active);
                run.Press(Buttons.B);
                Assert.True(run.ExitRequested);
            }
        }
    }
}
