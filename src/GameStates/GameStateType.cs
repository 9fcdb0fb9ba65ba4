using Audio3D;
using DrunkLib.Core;
using DrunkLib.Network;
using Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DrunkLib.Graphics2D;
using DrunkLib.Util;

namespace DrunkLib.GameStates
{
    /// <summary>
    /// Stores all available gamestate types
    /// </summary>
    public enum GameStateType
    {
        /// <summary>
        /// Gameplay gamestate
        /// </summary>
        Game,
        /// <summary>
        /// Menu gamestate
        /// </summary>
        Menu,
        /// <summary>
        /// Transition gamestate that shows a short 2d animation
        /// </summary>
        Slide,
        /// <summary>
        /// Some other gamestate, this will be ignored when cutting down the states
        /// </summary>
        Other
    }
}
