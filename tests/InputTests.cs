/*
 * Checks the example's input handler: per-pad click, press and release queries and the
 * OnButtonClicked event, driven by two virtual pads; keyboard queries, driven by key events pushed
 * straight into SDL's queue; move sequences matched against the handler's buffer of clicks; and a
 * menu script that rumbles the pad for a set time. Each test builds its own ExampleRunner and
 * steps it by whole frames. The order is always change the input, run a frame, then query, because
 * pad and key changes reach the handler only in a frame's event step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DrunkLib.Input;
using DrunkLib.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrunkLib.Tests
{
    /// <summary>
    /// Input through the example's input handler, with the virtual pad and SDL key events.
    /// </summary>
    [Collection("Game")]
    public class InputTests
    {
        /// <summary>
        /// The SDL2 shared library as named on Linux. SDL_PushEvent is bound from it, so pushed
        /// events land in the queue that the game's event loop drains.
        /// </summary>
        const string Sdl = "libSDL2-2.0.so.0";

        /// <summary>
        /// Fields follow SDL's keyboard event in order. The struct is then padded to 56 bytes, the
        /// size of SDL's event union, because SDL_PushEvent copies a whole event from the reference
        /// it is given.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 56)]
        struct SdlKeyboardEvent
        {
            public uint Type, Timestamp, WindowId;
            /// <summary>
            /// Padding2 and Padding3 keep Scancode at the offset SDL expects; they are left at
            /// zero.
            /// </summary>
            public byte State, Repeat, Padding2, Padding3;
            public int Scancode, Sym;
            public ushort Mod;
        }

        /// <summary>
        /// Returns 1 when the event was queued; KeyS asserts this so a rejected event fails at once
        /// rather than later at the key query.
        /// </summary>
        [DllImport(Sdl)] static extern int SDL_PushEvent(ref SdlKeyboardEvent e);

        /// <summary>The S key going down or up, as the keyboard reports it to SDL.</summary>
        static void KeyS(bool down)
        {
            // Only type, state, scancode and key symbol are set; time stamp, window and modifiers
            // stay zero. The next frame's event step picks the event up.
            SdlKeyboardEvent e = new SdlKeyboardEvent { Type = down ? 0x300u : 0x301u, State = (byte)(down ? 1 : 0), Scancode = 22, Sym = 's' };
            Assert.Equal(1, SDL_PushEvent(ref e));
        }

        /// <summary>
        /// A button held across several frames is a click only in its first frame, is pressed in
        /// every frame, and is released only after it is let go.
        /// </summary>
        [Fact]
        public void ClicksComePerPadQueriesFollowButtonsAndKeysAndASequenceMatches()
        {
            using (ExampleRunner run = new ExampleRunner())
            using (VirtualGamePad two = VirtualGamePad.Attach())
            {
                // Two frames let the event step connect the second pad before anything is pressed
                // on it.
                run.Frames(2);
                InputManager input = run.Game.InputHandler;
                List<ButtonEventArgs> clicks = new List<ButtonEventArgs>();
                EventHandler<ButtonEventArgs> record = (s, e) => clicks.Add(e);
                // The handler is kept in a variable so the same delegate can be removed later; the
                // count then covers only the X and Y presses.
                input.OnButtonClicked += record;

                // On the title screen, where X and Y do nothing.
                run.Pad.Press(Buttons.X);
                run.Frames(1);
                Assert.True(input.isClicked(Buttons.X, PlayerIndex.One));
                // The query is per pad: X on pad one is not a click for PlayerIndex.Two.
                Assert.False(input.isClicked(Buttons.X, PlayerIndex.Two));
                // One frame later X is still held, so it is no longer a click but is still
                // pressed.
                run.Frames(1);
                Assert.False(input.isClicked(Buttons.X, PlayerIndex.One));
                Assert.True(input.isPressed(Buttons.X, PlayerIndex.One));
                Assert.False(input.isReleased(Buttons.X, PlayerIndex.One));
                run.Pad.Release(Buttons.X);
                run.Frames(1);
                Assert.True(input.isReleased(Buttons.X, PlayerIndex.One));
                // Two frames held, then two frames released, give pad two exactly one click,
                // tagged PlayerIndex.Two.
                two.Press(Buttons.Y);
                run.Frames(2);
                two.Release(Buttons.Y);
                run.Frames(2);
                input.OnButtonClicked -= record;
                // Two events in all: X, held over two frames, raised one click, not one per frame.
                Assert.Equal(2, clicks.Count);
                Assert.Equal(PlayerIndex.One, clicks[0].PlayerIndex);
                Assert.Equal(new[] { Buttons.X }, clicks[0].ButtonsList);
                Assert.Equal(PlayerIndex.Two, clicks[1].PlayerIndex);
                Assert.Equal(new[] { Buttons.Y }, clicks[1].ButtonsList);

                KeyS(true);
                run.Frames(1);
                // Keyboard queries take no player index; S goes through the same click, press and
                // release cycle as a pad button.
                Assert.True(input.isClicked(Keys.S));
                Assert.True(input.isPressed(Keys.S));
                run.Frames(1);
                Assert.False(input.isClicked(Keys.S));
                KeyS(false);
                run.Frames(1);
                Assert.True(input.isReleased(Keys.S));

                // In the menu nothing queries the handler, so clicks pile up in its move buffer.
                MenuTests.OpenStartMenu(run);
                Move combo = new Move("combo", Buttons.Y, Buttons.LeftShoulder, Buttons.RightShoulder);
                run.Press(Buttons.Y);
                run.Press(Buttons.LeftShoulder);
                run.Press(Buttons.RightShoulder);
                // The second call fails: after a match, the buffered clicks no longer make up the
                // combo.
                Assert.True(input.Matches(combo));
                Assert.False(input.Matches(combo));
                // A pause longer than the buffer's time-out drops what came before it.
                run.Press(Buttons.Y);
                run.Press(Buttons.LeftShoulder);
                // 40 frames are 40/60 ≈ 0.67 s of game time, so Y and LeftShoulder are dropped and
                // only RightShoulder is left, which a one-button move still matches.
                run.Frames(40);
                run.Press(Buttons.RightShoulder);
                Assert.False(input.Matches(combo));
                Assert.True(input.Matches(new Move("last", Buttons.RightShoulder)));
            }
        }

        [Fact]
        public void RumblePadScriptVibratesThePadForItsSecondsThenStopsIt()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                MenuTests.OpenStartMenu(run);
                DrunkMenu menu = run.StartMenu;
                MenuTests.Go(run, menu, "More");
                run.Press(Buttons.A);
                MenuTests.Go(run, menu, "Rumble");

                // The script's "0.3|1|0.5" is 0.3 seconds, left motor 1, right 0.5.
                run.Pad.Press(Buttons.A);
                run.Frames(2);
                run.Pad.Release(Buttons.A);
                // The vibration may start a few frames after the click; up to 10 frames are
                // allowed.
                run.RunUntil(() => run.Pad.Vibration != Vector2.Zero, 10);
                // Compared within 0.001 of distance rather than for exact float equality.
                Assert.Equal(new Vector2(1f, 0.5f), run.Pad.Vibration, new VectorComparer());
                int frames = 0;
                // Counts frames until the pad is still again, capped at 60, so a rumble that never
                // stops fails the range check instead of looping. 0.3 s × 60 = 18 frames; 17 to 20
                // allows one frame early or two late.
                for (; frames < 60 && run.Pad.Vibration != Vector2.Zero; frames++)
                    run.Frames(1);
                // 300 ms of 1/60 s frames.
                Assert.InRange(frames, 17, 20);
            }
        }

        /// <summary>
        /// Equal within 0.001 of distance. GetHashCode gives every vector the same hash, so
        /// near-equal vectors never differ by hash and every comparison reaches Equals.
        /// </summary>
        sealed class VectorComparer : IEqualityComparer<Vector2>
        {
            public bool Equals(Vector2 a, Vector2 b) { return Vector2.Distance(a, b) < 0.001f; }
            public int GetHashCode(Vector2 v) { return 0; }
        }
    }
}
