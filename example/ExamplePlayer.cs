using DrunkLib.Core;
using Microsoft.Xna.Framework;

namespace DrunkExample
{
    /// <summary>
    /// A player of the example: shows its character and gamer tag.
    /// </summary>
    public class ExamplePlayer : DrunkGamePlayer
    {
        public ExamplePlayer(PlayerIndex index) : base(index)
        {
            DrawGamerTag = true;
        }
    }
}
