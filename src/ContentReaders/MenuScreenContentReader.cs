/*
 * Rebuilds a MenuScreen from compiled content by reading its fields one by one from the
 * ContentReader stream. The reads run in a fixed sequence and must match the order in which the
 * fields were written. Nested objects such as background sprites, scripts, entries and extra
 * elements are read through ReadObject, which passes them to their own registered readers. After
 * reading, each menu entry is linked back to the new screen.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DrunkLib.Menu;
using DrunkLib.Core;
using System.Collections.Generic;
using DrunkLib.Graphics2D;

namespace DrunkLib.ContentReaders
{
    public class MenuScreenContentReader : ContentTypeReader<MenuScreen>
    {
        #region MenuScreenContentReader methods
        /// <summary>
        /// This is how we read our MenuScreen from file back in our game code.
        /// </summary>
        /// <returns>A MenuScreen</returns>
        protected override MenuScreen Read(ContentReader input, MenuScreen existingInstance)
        {
            MenuScreen menuScreen = new MenuScreen();
            menuScreen.MenuTitle = input.ReadString();

            //Added with the DrunkMenu namespace
            menuScreen.Type = input.ReadObject<MenuType>();
            menuScreen.AssetFont = input.ReadString();
            menuScreen.AllowMultipleSelections = input.ReadBoolean();
            // Both navigation buttons are nullable, so a screen can leave either one unset.
            menuScreen.NextMenuEntry = input.ReadObject<Buttons?>();
            menuScreen.PrevMenuEntry = input.ReadObject<Buttons?>();
            menuScreen.OnBackGoToMenu = input.ReadString();
            menuScreen.BackgroundImages = input.ReadObject<List<BackgroundSprite>>();
            menuScreen.SelectedColor = input.ReadColor();
            menuScreen.UnselectedColor = input.ReadColor();
            //This is a patch
            menuScreen.OnLeaveResetPos = input.ReadBoolean();
            menuScreen.StartPosition = input.ReadVector2();
            menuScreen.ElementsOffset = input.ReadVector2();
            menuScreen.TextOffset = input.ReadVector2();
            menuScreen.IgnoreParentEffectsOnTextandImages = input.ReadBoolean();
            menuScreen.Pulsate = input.ReadBoolean();
            menuScreen.Magnify = input.ReadBoolean();
            // These two indices and StartPositionOnRecalc are read as a group, and position
            // recalculation uses them.
            menuScreen.RestartCalculatingPosFrom = input.ReadInt32();
            menuScreen.RestartCalculatingPosTo = input.ReadInt32();
            menuScreen.StartPositionOnRecalc = input.ReadVector2();
            menuScreen.ScreenState = input.ReadObject<MenuState>();
            menuScreen.ScriptList = input.ReadObject<List<Script>>();

            // Entries come after all screen-level settings, so the screen's fields are filled in
            // before the parent links are set below.
            menuScreen.MenuEntries = input.ReadObject<List<MenuEntry>>();
            menuScreen.AdditionalMenuScreenElements = input.ReadObject<Dictionary<string, Drunk2DGameObject>>();

            //This is needed if we want to define the events that will be dispatched.
            foreach (MenuEntry e in menuScreen.MenuEntries)
            {
                // Each entry gets a back-reference to the screen that owns it, and every entry in
                // the list is linked to this same instance.
                e.ParentMenuScreen = menuScreen;
            }

            return menuScreen;
        }
        #endregion
    }
}
