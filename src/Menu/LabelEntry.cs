/*
 * A menu entry with no behaviour beyond MenuEntry, since its overrides only call the base.
 * ChangeActiveMenuScreen steps past LabelEntry items when it resets a screen's selected position.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using DrunkLib.Core;
#endregion

namespace DrunkLib.Menu
{
    /// <summary>
    /// A label entry for Menu
    /// </summary>
    public sealed class LabelEntry : MenuEntry
    {
        public LabelEntry()
        {
        }
        public override void LoadContent(ref ContentManager content)
        {
            base.LoadContent(ref content);
        }

        protected internal override void ReadContent(ref ContentReader input)
        {
            base.ReadContent(ref input);
        }
    }
}
