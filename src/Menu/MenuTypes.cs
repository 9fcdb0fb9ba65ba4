using DrunkLib.Graphics2D;
using DrunkLib.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml.XPath;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using System.Xml.Serialization;
using DrunkLib.Interfaces;

namespace DrunkLib.Menu
{
    /// <summary>
    /// Stores all available pad positions
    /// </summary>
    public enum PadPosition
    {
        /// <summary>
        /// Pad positions that can be used.
        /// </summary>
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Used to display additional screens under a certain menu
    /// </summary>
    public enum MenuType
    {
        /// <summary>
        /// CharacterSelectionScreen makes MenuGameState reset that screen's selectors and character
        /// sprites after a switch.
        /// </summary>
        Standard, CharacterSelectionScreen
    }
    /// <summary>
    /// Stores all available MenuElement states
    /// </summary>
    public enum MenuState
    {
        /// <summary>
        /// Whether a menu element is visible.
        /// </summary>
        Active,
        Hidden
    }
}
