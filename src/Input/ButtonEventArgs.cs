/*
 * Carries one player's index and the buttons gathered for an input event; AddButton appends to the
 * same list that ButtonsList returns, so duplicates are kept and readers see later additions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DrunkLib.Input
{
	/// <summary>
	/// Event argument for button messengers named "ButtonEventArgs"
	/// DrunkLib v1.0
	/// </summary>
	public class ButtonEventArgs : EventArgs
	{
		private List<Buttons> buttons;
		private PlayerIndex playerIndex;

		public ButtonEventArgs (PlayerIndex index)
		{
			buttons = new List<Buttons> ();
			playerIndex = index;
		}

		public void AddButton (Buttons b)
		{
			buttons.Add (b);
		}

		public List<Buttons> ButtonsList {
			get { return buttons; }
		}

		public PlayerIndex PlayerIndex {
			get { return playerIndex; }
		}
	}
}
