using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using DrunkLib.Menu;
using DrunkLib.Graphics2D;
using Microsoft.Xna.Framework;
using DrunkLib.Core;

namespace DrunkLib.ContentReaders
{
    public class DrunkMenuContentReader : ContentTypeReader<DrunkMenu>
    {
        #region DrunkMenu content reader methods
        /// <summary>
        /// This is how we read our DrunkMenu from file back in our game code.
        /// </summary>
        /// <returns>A DrunkMenu instance</returns>
        protected override DrunkMenu Read(ContentReader input, DrunkMenu existingInstance)
        {
            DrunkMenu menu = new DrunkMenu();
            // Every read below must follow the order in which the fields were written; reordering
            // or dropping one shifts every later field.
            menu.ControllingPlayerList = input.ReadObject<List<PlayerIndex>>();
            menu.Pulsate = input.ReadBoolean();
            menu.Magnify = input.ReadBoolean();
            //OK. Now a few details. The compiled XNB file doesn't know about the MenuScreen class,
            //so we need to fill the rest of the params manually.
            menu.ScreenList = input.ReadObject<List<MenuScreen>>();
            // The keys are strings and each value is a list of element names.
            menu.HideAdditionalElementsOnChangeScreens = input.ReadObject<Dictionary<string, List<string>>>();
            menu.AdditionalMenuElements = input.ReadObject<Dictionary<string, Drunk2DGameObject>>();
            return menu;
        }



        #endregion

    }
}
