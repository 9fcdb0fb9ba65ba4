#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrunkLib.Core;
using DrunkLib.Input;
#endregion

namespace DrunkLib.Menu
{
    /// <summary>
    /// Class for managing an entire menu. Handles loading, unloading, updating, and drawing it.
    /// </summary>
	public class MenuManager
	{
        #region Fields
		string menuAssetName;
		DrunkMenu menu;
		#endregion

        #region Properties
        /// <summary>
        /// Gets the DrunkMenu instance being handled by this
        /// </summary>
		public DrunkMenu Menu
		{
			get
			{
				return menu;
			}
		}
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="menuAsset">Asset name of the menu this holds.</param>
		/// <exception cref="ArgumentException">The provided name is null.</exception>
		public MenuManager(string menuAsset)
		{
			if (string.IsNullOrEmpty(menuAsset))
			{
				throw new ArgumentException(@"You must specify the name of a menu content file.");
			}

			menuAssetName = menuAsset;
			menu = null;
		}

		/// <summary>
		/// Loads the content for this menu and all contained screens
		/// </summary>
		/// <param name="content">Content manager</param>
		public void LoadContent(ref ContentManager content)
		{
			menu = content.Load<DrunkMenu>(menuAssetName);
			// The menu is linked to this manager before its content loads, so the screens can
			// reach the manager while they load.
			Menu.SetMenuManager(this);

			Menu.LoadContent(ref content);
		}
		/// <summary>
		/// Unloads the content for this menu and all contained screens
		/// </summary>
		public void UnloadContent()
		{
			Menu.UnloadContent();
		}

		/// <summary>
		/// Updates the menu
		/// </summary>
		/// <param name="gameTime">Time elapsed since the last call to Update</param>
		public void Update(ref GameTime gameTime)
		{
			Menu.Update(ref gameTime);
		}
		/// <summary>
		/// Draws the menu and menu screens
		/// </summary>
		/// <param name="gameTime">Time elapsed since the last call to Draw</param>
		public void Draw(ref GameTime gameTime)
		{
			// The active screen is drawn before the menu's own Draw, so menu-level drawing comes
			// after it in the batch. Update, Draw and UnloadContent all require LoadContent to
			// have run first, because the menu is null until then.
			if (Menu.GetActiveScreen() != null)
			{
				Menu.GetActiveScreen().Draw(ref gameTime);
			}
			Menu.Draw(ref gameTime);
		}
	}
}
