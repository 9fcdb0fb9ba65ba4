/*
 * Holds the stored player progress as parallel arrays, with one slot for each entry, along with a
 * check value and two win counters.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using DrunkLib.Interfaces;
using DrunkLib.Util;

namespace DrunkLib.Core
{
    /// <summary>
    /// Content class of the PlayerGameProgress.
    /// </summary>
    public class content_PlayerGameProgress
    {
        public string[] names;
        public bool[] locked;

        public long[] exp;
        public long[] level;

        //Checksum
        public long check;

        public long classing_win;
        public long battle_win;


        /// <summary>
        /// All four arrays get the same length n, so index i refers to the same entry in each. For
        /// example, n = 3 gives three names, three locked flags, three exp values and three levels.
        /// </summary>
        public content_PlayerGameProgress(int n)
        {
            names = new string[n];
            locked = new bool[n];
            exp = new long[n];
            level = new long[n];
        }

        /// <summary>
        /// This constructor leaves all four arrays null.
        /// </summary>
        public content_PlayerGameProgress() { }
    }
}
