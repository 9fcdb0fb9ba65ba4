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
    /// Job 13 (input) through the example's input handler, with the virtual pad and SDL key events.
    /// </summary>
    [Collection("Game")]
    public class InputTests
    {
        const string Sdl = "libSDL2-2.0.so.0";

        [StructLayout(LayoutKind.Sequential, Size = 56)]
        struct SdlKeyboardEvent
        {
            public uint Type, Timestamp, WindowId;
            public byte State, Repeat, Padding2, Padding3;
            public int Scancode, Sym;
            public ushort Mod;
        }

        [DllImport(Sdl)] static extern int SDL_PushEvent(ref SdlKeyboardEvent e);

        /// <summary>The S key going down or up, as the keyboard reports it to SDL.</summary>
        static void KeyS(bool down)
        {
            SdlKeyboardEvent e = new SdlKeyboardEvent { Type = down ? 0x300u : 0x301u, State = (byte)(down ? 1 : 0), Scancode = 22, Sym = 's' };
            Assert.Equal(1, SDL_PushEvent(ref e));
        }

        [Fact]
        public void ClicksComePerPadQueriesFollowButtonsAndKeysAndASequenceMatches()
        {
            using (ExampleRunner run = new ExampleRunner())
            using (VirtualGamePad two = VirtualGamePad.Attach())
            {
                run.Frames(2);
                InputManager input = run.Game.InputHandler;
                List<ButtonEventArgs> clicks = new List<ButtonEventArgs>();
                EventHandler<ButtonEventArgs> record = (s, e) => clicks.Add(e);
                input.OnButtonClicked += record;

                // On the title screen, where X and Y do nothing.
                run.Pad.Press(Buttons.X);
                run.Frames(1);
                Assert.True(input.isClicked(Buttons.X, PlayerIndex.One));
                Assert.False(input.isClicked(Buttons.X, PlayerIndex.Two));
                run.Frames(1);
                Assert.False(input.isClicked(Buttons.X, PlayerIndex.One));
                Assert.True(input.isPressed(Buttons.X, PlayerIndex.One));
                Assert.False(input.isReleased(Buttons.X, PlayerIndex.One));
                run.Pad.Release(Buttons.X);
                run.Frames(1);
                Assert.True(input.isReleased(Buttons.X, PlayerIndex.One));
                two.Press(Buttons.Y);
                run.Frames(2);
                two.Release(Buttons.Y);
                run.Frames(2);
                input.OnButtonClicked -= record;
                Assert.Equal(2, clicks.Count);
                Assert.Equal(PlayerIndex.One, clicks[0].PlayerIndex);
                Assert.Equal(new[] { Buttons.X }, clicks[0].ButtonsList);
                Assert.Equal(PlayerIndex.Two, clicks[1].PlayerIndex);
                Assert.Equal(new[] { Buttons.Y }, clicks[1].ButtonsList);

                KeyS(true);
                run.Frames(1);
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
                Assert.True(input.Matches(combo));
                Assert.False(input.Matches(combo));
                // A pause longer than the buffer's time-out drops what came before it.
                run.Press(Buttons.Y);
                run.Press(Buttons.LeftShoulder);
                run.Frames(40);
                run.Press(Buttons.RightShoulder);
                Assert.False(input.Matches(combo));
                Assert.True(input.Matches(new Move("last", Buttons.RightShoulder)));
            }
        }

        /// <summary>
        /// A second virtual pad that, unlike VirtualGamePad, has rumble motors: SDL's virtual
        /// joystick with a Rumble callback, which records what the game asks of the motors.
        /// </summary>
        sealed class RumblePad : IDisposable
        {
            [StructLayout(LayoutKind.Sequential)]
            struct Desc
            {
                public ushort Version, Type, Axes, Buttons, Hats, Vendor, Product, Padding;
                public uint ButtonMask, AxisMask;
                public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLed, SendEffect;
            }

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            delegate int RumbleCallback(IntPtr userData, ushort low, ushort high);

            [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtualEx(ref Desc desc);
            [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
            [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
            [DllImport(Sdl)] static extern int SDL_JoystickInstanceID(IntPtr joystick);
            [DllImport(Sdl)] static extern void SDL_JoystickClose(IntPtr joystick);
            [DllImport(Sdl)] static extern int SDL_NumJoysticks();
            [DllImport(Sdl)] static extern int SDL_JoystickGetDeviceInstanceID(int index);
            [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int index);

            readonly RumbleCallback callback;
            readonly IntPtr joystick;
            public readonly List<Tuple<ushort, ushort, TimeSpan>> Motors = new List<Tuple<ushort, ushort, TimeSpan>>();

            public RumblePad(Func<TimeSpan> clock)
            {
                callback = (u, low, high) => { Motors.Add(Tuple.Create(low, high, clock())); return 0; };
                Desc desc = new Desc { Version = 1, Type = 1, Axes = 4, Buttons = 15, Rumble = Marshal.GetFunctionPointerForDelegate(callback) };
                int index = SDL_JoystickAttachVirtualEx(ref desc);
                Assert.True(index >= 0);
                joystick = SDL_JoystickOpen(index);
            }

            public void A(bool down) { SDL_JoystickSetVirtualButton(joystick, 0, (byte)(down ? 1 : 0)); }

            public void Dispose()
            {
                int id = SDL_JoystickInstanceID(joystick);
                SDL_JoystickClose(joystick);
                for (int i = 0, n = SDL_NumJoysticks(); i < n; i++)
                    if (SDL_JoystickGetDeviceInstanceID(i) == id) { SDL_JoystickDetachVirtual(i); break; }
            }
        }

        /// <summary>Keeps the game's clock, for the times the rumble pad records.</summary>
        sealed class Clock : GameComponent
        {
            public TimeSpan Now;
            public Clock(Game game) : base(game) { }
            public override void Update(GameTime gameTime) { Now = gameTime.TotalGameTime; }
        }

        [Fact]
        public void RumblePadScriptVibratesThePadForItsSecondsThenStopsIt()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                Clock clock = new Clock(run.Game);
                run.Game.Components.Add(clock);
                using (RumblePad pad = new RumblePad(() => clock.Now))
                {
                    MenuTests.OpenStartMenu(run);
                    DrunkMenu menu = ((global::Menu.MenuGameState)run.Game.DrunkGameStateManager.GetState(Util.ContentEnums.STARTMENU)).MenuScreenManager.Menu;
                    MenuTests.Go(run, menu, "More");
                    run.Press(Buttons.A);
                    MenuTests.Go(run, menu, "Rumble");

                    // A on the rumble pad: the script's "0.3|1|0.5|" is 0.3 seconds, left 1, right 0.5.
                    pad.A(true);
                    run.Frames(2);
                    pad.A(false);
                    run.RunUntil(() => pad.Motors.Count == 2, 60);
                    Assert.Equal(ushort.MaxValue, pad.Motors[0].Item1);
                    Assert.Equal(ushort.MaxValue / 2, pad.Motors[0].Item2);
                    Assert.Equal(0, pad.Motors[1].Item1 + pad.Motors[1].Item2);
                    double ms = (pad.Motors[1].Item3 - pad.Motors[0].Item3).TotalMilliseconds;
                    Assert.InRange(ms, 280, 360);
                }
            }
        }
    }
}
