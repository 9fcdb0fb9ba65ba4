/*
 * Enumerates eleven character names as values, from Alien at zero through Wrestler at ten.
 */
using Microsoft.Xna.Framework.Content;

namespace DrunkLib.GameStates
{
    /// <summary>
    /// Available character Names
    /// </summary>
    public enum CharactersNames
    {
        Alien, BoogieMan, CoinUp,
        Dario, Ganguro, Donna,
        MalePg, Monkey, Nerd,
        Ninja, Wrestler
    };
}
