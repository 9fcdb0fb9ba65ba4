/*
 * A menu entry that raises OnCheckedChanged when an A press arrives while it is selected; it keeps
 * no checked state of its own. RegisterEvents and UnregisterEvents add and remove its handler on
 * the game's input handler.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using DrunkLib.Core;
using DrunkLib.Input;

namespace DrunkLib.Menu
{
    /// <summary>
    /// A check box entry: A on it, while it is selected, raises OnCheckedChanged.
    /// </summary>
    public sealed class CheckBoxEntry : MenuEntry
    {
        public CheckBoxEntry()
        {
        }

        #region Methods, Event Raising
        EventHandler onCheckedChanged = null;

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler OnCheckedChanged
        {
            add { onCheckedChanged += value; }
            remove { onCheckedChanged -= value; }
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();
            DrunkGame.Instance.InputHandler.OnButtonClicked += OnButtonClicked;
        }

        public override void UnregisterEvents()
        {
            base.UnregisterEvents();
            DrunkGame.Instance.InputHandler.OnButtonClicked -= OnButtonClicked;
        }

        void OnButtonClicked(object sender, ButtonEventArgs e)
        {
            // A press from any player counts, and the ButtonEventArgs are passed on as the event
            // args.
            if (IsSelected && onCheckedChanged != null && e.ButtonsList.Contains(Buttons.A))
                onCheckedChanged(this, e);
        }
        #endregion
    }
}
