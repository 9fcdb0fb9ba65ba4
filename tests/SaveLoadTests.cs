/*
 * Exercises the example game's save and load of per-pad progress, its queued message boxes and the
 * sprite batch's screen scale and offset, each test driving a fresh ExampleRunner frame by frame.
 * The constructor points XNA_STORAGE_ROOT at a temporary folder so ProgressFile can predict where
 * a pad's progress lands, and Forget clears that file before a test relies on its absence. Tests
 * needing the full game turn trial mode off and put it back in a finally block. Waiting runs
 * frames until a condition holds, or spins without frames where frames would let the Guide close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DrunkLib.Core;
using DrunkLib.Store;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace DrunkLib.Tests
{
    /// <summary>
    /// Save and load with the title's full-game path, message boxes and the screen settings (the
    /// sound volumes' XML is in SoundTests), in the running example.
    /// </summary>
    [Collection("Game")]
    public class SaveLoadTests
    {
        // The same folder as StorageManagerDataTests, which may set it at the same time.
        static readonly string Root = Path.Combine(Path.GetTempPath(), "drunklib-tests");

        public SaveLoadTests()
        {
            // Runs before every test, since xUnit builds a new instance for each, so every runner
            // created afterwards stores under Root.
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Root);
        }

        static string ProgressFile(PlayerIndex p)
        {
            return Path.Combine(Root, p.ToString(), StorageManager.ProgressContainerName, StorageManager.ProgressFileName);
        }

        static void Forget(PlayerIndex p)
        {
            if (File.Exists(ProgressFile(p)))
                File.Delete(ProgressFile(p));
        }

        static DrunkAsyncResult RunUntilDone(ExampleRunner run, DrunkAsyncResult result)
        {
            // Frames keep running so the asynchronous save or load can progress until it reports
            // completion.
            run.RunUntil(() => result.IsCompleted);
            return result;
        }

        /// <summary>Waits without running frames, so the Guide stays as it is.</summary>
        static DrunkAsyncResult Done(DrunkAsyncResult result)
        {
            // SpinUntil returns false after 5000 ms, so a result that never completes on its own
            // fails the assert instead of hanging.
            Assert.True(SpinWait.SpinUntil(() => result.IsCompleted, 5000));
            return result;
        }

        /// <summary>Shows and closes whatever message boxes earlier tests left queued.</summary>
        static void DrainMessages(ExampleRunner run)
        {
            // Both conditions are needed: the queue can be empty while its last box is still on
            // screen.
            run.RunUntil(() => DrunkHelper.msgcount() == 0 && !Guide.IsVisible);
        }

        /// <summary>The title goes on: it has asked the manager to switch (to the start menu).</summary>
        static void TitleGoesOn(ExampleRunner run)
        {
            // isSwitchingState turns true once the title has asked for the next state.
            run.RunUntil(() => run.Game.DrunkGameStateManager.isSwitchingState);
        }

        static PlayerGameProgress ProgressOf(ExampleRunner run, PlayerIndex p)
        {
            // A fresh default progress covering the game's character list, owned by the given pad.
            return PlayerGameProgress.Default(run.Game.GenericProgress.CharactersList(), p);
        }

        [Fact]
        public void ProgressSavedForAPadIsLoadedWhenThatPadStartsTheTitle()
        {
            Forget(PlayerIndex.Two);
            // Save and load fail in trial mode, as the next test shows, so the full game is needed
            // here.
            Guide.SimulateTrialMode = false;
            try
            {
                using (ExampleRunner run = new ExampleRunner())
                {
                    PlayerGameProgress p = ProgressOf(run, PlayerIndex.Two);
                    p.exp["Ninja"] = 4321;
                    p.level["Ninja"] = 3;
                    p.locked["Alien"] = false;
                    p.battle_win = 7;
                    run.Game.Progress[PlayerIndex.Two] = p;
                    Assert.True(RunUntilDone(run, run.Game.Save(PlayerIndex.Two)).Result);
                    // Once saved, the pad's storage container is no longer held.
                    Assert.False(run.Game.Container.ContainsKey(PlayerIndex.Two));
                }
                // Checked after the runner is disposed, so the file outlives the game that wrote
                // it.
                Assert.True(File.Exists(ProgressFile(PlayerIndex.Two)));

                using (ExampleRunner run = new ExampleRunner())
                using (VirtualGamePad two = VirtualGamePad.Attach())
                {
                    run.Frames(2);
                    // Nothing is loaded for pad two until that pad presses Start on the title.
                    Assert.False(run.Game.Progress.ContainsKey(PlayerIndex.Two));
                    two.Press(Buttons.Start);
                    run.Frames(2);
                    two.Release(Buttons.Start);
                    TitleGoesOn(run);
                    PlayerGameProgress back = run.Game.Progress[PlayerIndex.Two];
                    Assert.Equal(4321, back.exp["Ninja"]);
                    Assert.Equal(3, back.level["Ninja"]);
                    Assert.False(back.locked["Alien"]);
                    // Dario, never changed before saving, comes back locked.
                    Assert.True(back.locked["Dario"]);
                    Assert.Equal(7, back.battle_win);
                    // The stored check matches one recomputed from the loaded values.
                    Assert.Equal(back.Check(), back.check);
                    Assert.Equal(PlayerIndex.Two, back.pindex);
                }
            }
            finally
            {
                // Put back even on failure, since other tests expect trial mode on.
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void InTrialSaveAndLoadFailAndTheTitleStillGoesOn()
        {
            Forget(PlayerIndex.Two);
            using (ExampleRunner run = new ExampleRunner())
            {
                run.Game.Progress[PlayerIndex.Two] = ProgressOf(run, PlayerIndex.Two);
                DrunkAsyncResult save = RunUntilDone(run, run.Game.Save(PlayerIndex.Two));
                DrunkAsyncResult load = RunUntilDone(run, run.Game.Load(PlayerIndex.Two));
                Assert.False(save.Result);
                Assert.False(load.Result);
                // A failed save in trial leaves no file behind.
                Assert.False(File.Exists(ProgressFile(PlayerIndex.Two)));
                run.Press(Buttons.Start);
                TitleGoesOn(run);
            }
        }

        [Fact]
        public void FullGameSavesForPlayerOneAndRefusesGuideVisibleAndMissingFiles()
        {
            Forget(PlayerIndex.One);
            Forget(PlayerIndex.Three);
            Guide.SimulateTrialMode = false;
            try
            {
                using (ExampleRunner run = new ExampleRunner())
                {
                    // Boxes left queued by earlier tests would make the Guide visible, and a
                    // visible Guide refuses saves.
                    DrainMessages(run);
                    PlayerGameProgress one = ProgressOf(run, PlayerIndex.One);
                    PlayerGameProgress two = ProgressOf(run, PlayerIndex.Two);
                    run.Game.Progress[PlayerIndex.One] = one;
                    run.Game.Progress[PlayerIndex.Two] = two;
                    Assert.True(RunUntilDone(run, run.Game.Save(PlayerIndex.One)).Result);
                    Assert.True(File.Exists(ProgressFile(PlayerIndex.One)));
                    // Deleted so that pad one later finds no saved file when it presses Start.
                    Forget(PlayerIndex.One);

                    // Nothing to save, then no saved file: failed results, nothing loaded, and the
                    // container (held from before, so it is used without the selector) closed
                    // and let go each time.
                    Func<StorageContainer> hold = () =>
                    {
                        // Opening the selector stores a container for pad three in Game.Container,
                        // which is then returned so its disposal can be checked.
                        StorageManager.ShowSelector(PlayerIndex.Three, out _);
                        return run.Game.Container[PlayerIndex.Three];
                    };
                    StorageContainer held = hold();
                    // Pad three has no progress entry, so there is nothing to save.
                    Assert.False(RunUntilDone(run, run.Game.Save(PlayerIndex.Three)).Result);
                    Assert.True(held.IsDisposed);
                    held = hold();
                    Assert.False(RunUntilDone(run, run.Game.Load(PlayerIndex.Three)).Result);
                    Assert.True(held.IsDisposed);
                    Assert.False(run.Game.Container.ContainsKey(PlayerIndex.Three));
                    Assert.False(run.Game.Progress.ContainsKey(PlayerIndex.Three));

                    // While a message box is up, both are refused, though pad two has a file.
                    Assert.True(RunUntilDone(run, run.Game.Save(PlayerIndex.Two)).Result);
                    // MsgBox only queues the box; spoolMsgBox shows it, which is what makes the
                    // Guide visible.
                    DrunkHelper.MsgBox("busy", PlayerIndex.One);
                    DrunkHelper.spoolMsgBox();
                    Assert.True(Guide.IsVisible);
                    // Done is used rather than RunUntilDone because running frames could let the
                    // box close before the call.
                    Assert.False(Done(run.Game.Save(PlayerIndex.Two)).Result);
                    Assert.False(Done(run.Game.Load(PlayerIndex.Two)).Result);
                    // The refused load left the earlier object in place.
                    Assert.Same(two, run.Game.Progress[PlayerIndex.Two]);
                    DrainMessages(run);

                    // The title's full-game path goes on when the pad has nothing saved.
                    run.Press(Buttons.Start);
                    TitleGoesOn(run);
                    // With pad one's file deleted, the object placed before is kept.
                    Assert.Same(one, run.Game.Progress[PlayerIndex.One]);
                }
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>Notes each line the Guide writes, with whether a box was already up then.</summary>
        sealed class GuideLog : StringWriter
        {
            public readonly List<string> Lines = new List<string>();

            public override void WriteLine(string value)
            {
                // The prefix records a line written while another box was already visible.
                Lines.Add((Guide.IsVisible ? "over another: " : "") + value);
            }
        }

        [Fact]
        public void QueuedMessagesAreShownOneAtATimeThroughTheGuide()
        {
            TextWriter console = Console.Out;
            GuideLog log = new GuideLog();
            using (ExampleRunner run = new ExampleRunner())
            {
                DrainMessages(run);
                // Redirected only after draining, so just the two boxes queued below are logged.
                Console.SetOut(log);
                try
                {
                    DrunkHelper.MsgBox("first", PlayerIndex.Two);
                    DrunkHelper.MsgBox("second", PlayerIndex.Three);
                    // Both are queued and neither is shown yet.
                    Assert.Equal(2, DrunkHelper.msgcount());
                    DrainMessages(run);
                }
                finally
                {
                    // Restored in finally so a failing assert does not leave the console
                    // redirected.
                    Console.SetOut(console);
                }
            }
            // Neither line has the prefix: the second box appeared only after the first had
            // closed.
            Assert.Equal(new[]
            {
                "[Guide] message box for Two: ONLINE NETWORK ERROR Two - first [Ok]",
                "[Guide] message box for Three: ONLINE NETWORK ERROR Three - second [Ok]",
            }, log.Lines);
        }

        static readonly Color Grey = new Color(128, 128, 128);

        [Fact]
        public void ScreenScaleAndOffsetMoveTheDrawingAndSurviveXml()
        {
            string screen = Path.GetTempFileName();
            using (ExampleRunner run = new ExampleRunner())
            {
                DrunkSpriteBatch batch = run.Game.SpriteBatch;
                // The title image (64x64) starts at the 0.9 scale's margin, (64, 36).
                Assert.Equal(Grey, run.Pixel(70, 40));
                // At scale 1 there is no margin, so with the offset the image moves from (64, 36)
                // to (200, 100).
                batch.ScreenDimensions = 1f;
                batch.ScreenPositionAdjust = new Vector2(200, 100);
                run.Frames(1);
                Assert.Equal(Color.Black, run.Pixel(70, 40));
                // (260, 160) is 60 px into the 64x64 image in each direction.
                Assert.Equal(Grey, run.Pixel(260, 160));
                batch.SerializeXML(screen);

                batch.ScreenDimensions = 0.5f;
                batch.ScreenPositionAdjust = Vector2.Zero;
                run.Frames(1);
                // The 0.5 reads back as 0.85, the value the setter keeps as its floor.
                Assert.Equal(0.85f, batch.ScreenDimensions);
                Assert.Equal(Color.Black, run.Pixel(260, 160));
                // Loading fills the same batch, putting back scale 1 and offset (200, 100).
                Assert.Same(batch, batch.DeserializeXML(screen));
                run.Frames(1);
                Assert.Equal(Grey, run.Pixel(260, 160));
                // The image spans x 200 to 263, so 260 is inside and 266 is past its edge.
                Assert.Equal(Color.Black, run.Pixel(266, 166));

                // A region of a sheet drawn by position keeps the region's size: 50 of 100 px.
                Texture2D sheet = new Texture2D(run.Game.GraphicsDevice, 100, 10);
                // 100 x 10 pixels, all white.
                Color[] white = new Color[1000];
                Array.Fill(white, Color.White);
                sheet.SetData(white);
                batch.Begin();
                batch.Draw(sheet, new Vector2(0, 400), new Rectangle(0, 0, 50, 10), Color.White);
                batch.End();
                // With scale 1 and offset (200, 100), (0, 400) lands at (200, 500); the 50-px
                // region covers x 200 to 249, so 225 is white and 275 black although the sheet is
                // 100 wide.
                Assert.Equal(Color.White, run.Pixel(225, 505));
                Assert.Equal(Color.Black, run.Pixel(275, 505));
            }
        }
    }
}
