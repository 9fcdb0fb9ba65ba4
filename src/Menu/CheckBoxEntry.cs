using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using DrunkLib.Core;

namespace DrunkLib.Menu
{
    /// <summary>
    /// The OnCheckedChanged backing field is never raised in this class.
    /// </summary>
    public sealed class CheckBoxEntry : MenuEntry
    {
        public CheckBoxEntry()
        {
        }

        #region Methods, Event Raising
        /// <summary>
        /// Handlers attach here, but nothing in this class invokes them.
        /// </summary>
        EventHandler onCheckedChanged = null;

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler OnCheckedChanged
        {
            add { onCheckedChanged += value; }
            remove { onCheckedChanged -= value; }
        }
        #endregion
    }
}
