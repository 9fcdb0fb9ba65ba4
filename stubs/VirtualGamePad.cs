// Stands in for a device: a game pad. It is SDL2's virtual joystick, made inside the game's own
// process in the same libSDL2 that MonoGame (DesktopGL) loads, so MonoGame finds it as a connected
// game controller and reads it through SDL's game controller API, as it reads a real pad.
// Attach only after the Game has been constructed (SDL is initialised there); call from the game thread.
// A change is seen by GamePad.GetState from the next frame on (SDL applies it when MonoGame pumps events).
// Its rumble motors keep what the game last asked of them (Vibration).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Input
{
    public sealed class VirtualGamePad : IDisposable
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern uint SDL_WasInit(uint flags);
        [DllImport(Sdl)] static extern int SDL_SetHint(string name, string value);
        [DllImport(Sdl)] static extern IntPtr SDL_GetError();
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDesc desc);
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport(Sdl)] static extern int SDL_JoystickInstanceID(IntPtr joystick);
        [DllImport(Sdl)] static extern int SDL_NumJoysticks();
        [DllImport(Sdl)] static extern int SDL_JoystickGetDeviceInstanceID(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        const int LeftX = 0, LeftY = 1, RightX = 2, RightY = 3, LeftTrigger = 4, RightTrigger = 5;
        static readonly (Buttons Button, int Number)[] ButtonNumbers =
        {
            (Buttons.A, 0), (Buttons.B, 1), (Buttons.X, 2), (Buttons.Y, 3), (Buttons.Back, 4),
            (Buttons.BigButton, 5), (Buttons.Start, 6), (Buttons.LeftStick, 7), (Buttons.RightStick, 8),
            (Buttons.LeftShoulder, 9), (Buttons.RightShoulder, 10), (Buttons.DPadUp, 11),
            (Buttons.DPadDown, 12), (Buttons.DPadLeft, 13), (Buttons.DPadRight, 14),
        };
        const Buttons Mapped = Buttons.A | Buttons.B | Buttons.X | Buttons.Y | Buttons.Back | Buttons.BigButton
            | Buttons.Start | Buttons.LeftStick | Buttons.RightStick | Buttons.LeftShoulder | Buttons.RightShoulder
            | Buttons.DPadUp | Buttons.DPadDown | Buttons.DPadLeft | Buttons.DPadRight
            | Buttons.LeftTrigger | Buttons.RightTrigger;

        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort Version, Type, Axes, Buttons, Hats, Vendor, Product, Padding;
            public uint ButtonMask, AxisMask;
            public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLed, SendEffect;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int RumbleCallback(IntPtr userData, ushort low, ushort high);

        IntPtr joystick;
        readonly RumbleCallback rumble;

        VirtualGamePad()
        {
            rumble = (userData, low, high) => { Vibration = new Vector2(low / 65535f, high / 65535f); return 0; };
        }

        /// <summary>What the game last asked of the two motors (GamePad.SetVibration), 0..1 each.</summary>
        public Vector2 Vibration { get; private set; }

        /// <summary>Plugs in one more pad; MonoGame gives it the first free PlayerIndex (One, then Two, ...)
        /// when it processes SDL's device-added event, i.e. on the next frame.</summary>
        public static VirtualGamePad Attach()
        {
            if (SDL_WasInit(0x200 /*SDL_INIT_JOYSTICK*/) == 0)
                throw new InvalidOperationException("SDL is not initialised: construct the Game before attaching a virtual game pad.");
            // SDL drops presses while the game window lacks focus unless this is set (MonoGame does not set it).
            SDL_SetHint("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS", "1");
            var pad = new VirtualGamePad();
            // A game controller with 6 axes, 15 buttons and rumble motors.
            var desc = new VirtualJoystickDesc { Version = 1, Type = 1, Axes = 6, Buttons = 15, Rumble = Marshal.GetFunctionPointerForDelegate(pad.rumble) };
            int index = SDL_JoystickAttachVirtualEx(ref desc);
            if (index < 0) throw new InvalidOperationException("SDL_JoystickAttachVirtualEx: " + Error());
            pad.joystick = SDL_JoystickOpen(index);
            if (pad.joystick == IntPtr.Zero)
            {
                SDL_JoystickDetachVirtual(index);
                throw new InvalidOperationException("SDL_JoystickOpen: " + Error());
            }
            pad.SetTriggers(0f, 0f); // trigger axes span -32768..32767: start them at -32768, released
            return pad;
        }

        public bool IsAttached => joystick != IntPtr.Zero;

        /// <summary>Holds the given buttons down (LeftTrigger/RightTrigger pull the trigger fully).</summary>
        public void Press(Buttons buttons) => SetButtons(buttons, true);

        public void Release(Buttons buttons) => SetButtons(buttons, false);

        /// <summary>Sticks in XNA's convention: each component -1..1, Y positive is up.</summary>
        public void SetLeftStick(Vector2 value) { Axis(LeftX, value.X); Axis(LeftY, -value.Y); }

        public void SetRightStick(Vector2 value) { Axis(RightX, value.X); Axis(RightY, -value.Y); }

        /// <summary>Triggers 0 (released) .. 1 (fully pulled).</summary>
        public void SetTriggers(float left, float right) { Trigger(LeftTrigger, left); Trigger(RightTrigger, right); }

        /// <summary>Unplugs the pad; MonoGame reports it disconnected from the next frame on.</summary>
        public void Detach()
        {
            if (joystick == IntPtr.Zero) return;
            int id = SDL_JoystickInstanceID(joystick);
            SDL_JoystickClose(joystick);
            joystick = IntPtr.Zero;
            for (int i = 0, n = SDL_NumJoysticks(); i < n; i++)
                if (SDL_JoystickGetDeviceInstanceID(i) == id) { SDL_JoystickDetachVirtual(i); break; }
        }

        public void Dispose() => Detach();

        void SetButtons(Buttons buttons, bool down)
        {
            Open();
            if ((buttons & ~Mapped) != 0)
                throw new ArgumentException("Not a pad button (use SetLeftStick/SetRightStick): " + (buttons & ~Mapped), nameof(buttons));
            foreach (var (button, number) in ButtonNumbers)
                if ((buttons & button) != 0) Check(SDL_JoystickSetVirtualButton(joystick, number, (byte)(down ? 1 : 0)));
            if ((buttons & Buttons.LeftTrigger) != 0) Trigger(LeftTrigger, down ? 1f : 0f);
            if ((buttons & Buttons.RightTrigger) != 0) Trigger(RightTrigger, down ? 1f : 0f);
        }

        void Axis(int axis, float value)
        {
            Open();
            Check(SDL_JoystickSetVirtualAxis(joystick, axis, (short)Math.Round(MathHelper.Clamp(value, -1f, 1f) * 32767f)));
        }

        // SDL maps a virtual trigger axis' full range -32768..32767 onto the controller's 0..32767.
        void Trigger(int axis, float value)
        {
            Open();
            Check(SDL_JoystickSetVirtualAxis(joystick, axis, (short)Math.Round(MathHelper.Clamp(value, 0f, 1f) * 65535f - 32768f)));
        }

        void Open()
        {
            if (joystick == IntPtr.Zero) throw new ObjectDisposedException(nameof(VirtualGamePad));
        }

        static void Check(int result)
        {
            if (result < 0) throw new InvalidOperationException(Error());
        }

        static string Error() => Marshal.PtrToStringUTF8(SDL_GetError());
    }
}
