using System;
using System.IO;
using System.Reflection;
using DrunkExample;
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

        public ExampleRunner()
        {
            Game = new ExampleGame();
            Game.RunOneFrame();
            Pad = VirtualGamePad.Attach();
            Frames(2);
        }

        public string Active
        {
            get { return Game.DrunkGameStateManager.GetActiveState().StateName; }
        }

        /// <summary>
        /// Runs frames. RunOneFrame leaves out the event loop that Run goes through each frame
        /// (where the pad is connected and read), so that loop's step is run here first.
        /// </summary>
        public void Frames(int count)
        {
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            MethodInfo events = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < count; i++)
            {
                events.Invoke(platform, null);
                Game.RunOneFrame();
            }
        }

        /// <summary>Presses and releases the buttons, a few frames each.</summary>
        public void Press(Buttons buttons)
        {
            Pad.Press(buttons);
            Frames(2);
            Pad.Release(buttons);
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

        /// <summary>The back buffer's colour at a pixel.</summary>
        public Color Pixel(int x, int y)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            Color[] data = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
            device.GetBackBufferData(data);
            return data[y * device.PresentationParameters.BackBufferWidth + x];
        }

        /// <summary>Writes the back buffer as a PNG file.</summary>
        public void Screenshot(string path)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            int w = device.PresentationParameters.BackBufferWidth, h = device.PresentationParameters.BackBufferHeight;
            Color[] data = new Color[w * h];
            device.GetBackBufferData(data);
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
            Game.Dispose();
        }
    }
}
