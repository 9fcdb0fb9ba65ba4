using System.Linq;
using Microsoft.Xna.Framework.Content;
using DrunkLib.GameStates;

namespace DrunkLib.ContentReaders
{
    public class DrunkCreditsItemContentReader : ContentTypeReader<DrunkCreditsItem>
    {

        /// <summary>
        /// This is how we read our DrunkCreditsItem from file back in our game code.
        /// </summary>
        protected override DrunkCreditsItem Read(ContentReader input, DrunkCreditsItem existingInstance)
        {

            DrunkCreditsItem item = new DrunkCreditsItem();

            // These three reads must stay in the order the fields were written: text, font name,
            // colour.
            item.Text = input.ReadString();
            item.FontName = input.ReadString();
            item.FontColor = input.ReadColor();

            return item;
        }

    }
}
