using System;
using System.IO;
using System.Reflection;
using DrunkExample;
using DrunkLib.Menu;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrunkLib.Tests
{
    /// <summary>
    /// One game at a time: the library keeps its game in a static instance.
    /// </summary>
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection { }

    /// <summary>
    /// Runs the example in this process, frame by frame, with a virtual pad on pad one.
    /// </summary>
    public sealed class ExampleRunner : IDisposable
    {
        public readonly ExampleGame Game;
        public readonly VirtualGamePad Pad;

        public ExampleRunner(bool debugOverlay = false)
        {
            Game = new ExampleGame(debugOverlay);
            Game.RunOneFrame();
            Pad = VirtualGamePad.Attach();
            Frames(2);
        }

        public string Active
        {
            get { return Game.DrunkGameStateManager.GetActiveState().StateName; }
        }

        GameTime time = new GameTime();

        /// <summary>
        /// Runs frames of 1/60 s of game time each, whatever the machine's speed: the event loop's
        /// step that Run goes through (where the pad is connected and read), then one Update and
        /// one Draw.
        /// </summary>
        public void Frames(int count)
        {
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            object platform = typeof(Game).GetField("Platform", hidden).GetValue(Game);
            MethodInfo events = platform.GetType().GetMethod("SdlRunLoop", hidden);
            MethodInfo update = typeof(Game).GetMethod("DoUpdate", hidden);
            MethodInfo draw = typeof(Game).GetMethod("DoDraw", hidden);
            for (int i = 0; i < count; i++)
            {
                events.Invoke(platform, null);
                TimeSpan step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
                time = new GameTime(time.TotalGameTime + step, step);
                update.Invoke(Game, new object[] { time });
                draw.Invoke(Game, new object[] { time });
            }
        }

        /// <summary>Whether the game asked to exit (Game.Exit).</summary>
        public bool ExitRequested
        {
            get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }

        /// <summary>The start menu state's menu.</summary>
        public DrunkMenu StartMenu
        {
            get { return ((global::Menu.MenuGameState)Game.DrunkGameStateManager.GetState(ContentEnums.STARTMENU)).MenuScreenManager.Menu; }
        }

        /// <summary>Presses and releases the buttons on the pad (pad one's by default), a few frames each.</summary>
        public void Press(Buttons buttons, VirtualGamePad pad = null)
        {
            pad = pad ?? Pad;
            pad.Press(buttons);
            Frames(2);
            pad.Release(buttons);
            Frames(2);
        }

        /// <summary>Runs frames until the condition holds; fails after the given count.</summary>
        public void RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                Frames(1);
            Assert.True(condition(), "not reached; active state " + Active);
        }

        public void SwitchTo(string state)
        {
            RunUntil(() => Active == state && !Game.DrunkGameStateManager.isSwitchingState);
        }

        /// <summary>The back buffer's colours, row by row.</summary>
        public Color[] Capture()
        {
            Color[] data = new Color[Game.GraphicsDevice.PresentationParameters.BackBufferWidth * Game.GraphicsDevice.PresentationParameters.BackBufferHeight];
            Game.GraphicsDevice.GetBackBufferData(data);
            return data;
        }

        /// <summary>The back buffer's colour at a pixel.</summary>
        public Color Pixel(int x, int y)
        {
            return Capture()[y * Game.GraphicsDevice.PresentationParameters.BackBufferWidth + x];
        }

        /// <summary>Writes the back buffer as a PNG file.</summary>
        public void Screenshot(string path)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            int w = device.PresentationParameters.BackBufferWidth, h = device.PresentationParameters.BackBufferHeight;
            Color[] data = Capture();
            using (Texture2D texture = new Texture2D(device, w, h))
            using (FileStream file = File.Create(path))
            {
                texture.SetData(data);
                texture.SaveAsPng(file, w, h);
            }
        }

        public void Dispose()
        {
            Pad.Dispose();
            // Run ends with UnloadContent, which stops the game's network session thread;
            // RunOneFrame never gets there.
            typeof(Game).GetMethod("UnloadContent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game, null);
            Game.Dispose();
        }
    }
}
