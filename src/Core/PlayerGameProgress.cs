/*
 * Keeps one player's progress for each character, held in three dictionaries keyed by character
 * name: a locked flag, experience and level. Win counters are kept in a content object. Wins add
 * experience through winloose, which raises the stored level using getlevel. For saving,
 * SerializeXML copies the dictionaries into the content object's arrays, stores a checksum from
 * Check and writes XML; DeserializeXML rebuilds the dictionaries from those arrays into a new
 * object. The three dictionaries must share the same keys, because Check, winloose and
 * SerializeXML look up each name in every one of them.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using DrunkLib.Util;
using DrunkLib.Interfaces;

namespace DrunkLib.Core
{
    /// <summary>
    /// This class regroups all datas about the player's progress
    /// </summary>
    [Serializable]
    public class PlayerGameProgress : DrunkXMLSerializable<PlayerGameProgress>
    {
        #region name: locked => value : false unlocked, true locked
        /// <summary>
        /// Its keys also set the order of the saved name array and of CharactersList.
        /// </summary>
        public Dictionary<string, bool> locked;
        #endregion
        #region name: exp
        public Dictionary<string, long> exp;

        #endregion
        #region name: level
        public Dictionary<string, long> level;
        #endregion
        #region Content
        /// <summary>
        /// The experience for one level step. getlevel multiplies it into each threshold, and
        /// win_xboxlive uses it as the base reward.
        /// </summary>
        private const int level_const = 1000;
        private const double circle = 1936.27001953125;
        private const int circleq = 1024;
        /// <summary>
        /// Holds the counters and checksum that the properties read and write, along with the
        /// arrays filled when saving.
        /// </summary>
        private content_PlayerGameProgress content;

        private PlayerIndex _pindex;
        #region check
        public long check
        {
            get { return this.content.check; }
            set { this.content.check = value; }
        }
        #endregion
        #region classing_win
        public long classing_win
        {
            get { return this.content.classing_win; }
            set { this.content.classing_win = value; }
        }
        #endregion
        #region battle_win
        public long battle_win
        {
            get { return this.content.battle_win; }
            set { this.content.battle_win = value; }
        }
        #endregion
        #endregion
        #region _pindex
        public PlayerIndex pindex
        {
            get { return this._pindex; }
        }

        private void SetPlayerIndex(PlayerIndex val)
        {
            this._pindex = val;
        }
        #endregion

        #region Constructors

        public PlayerGameProgress(PlayerIndex pi)
        {
            Initialize();
            SetPlayerIndex(pi);
        }

        public PlayerGameProgress()
        {
            Initialize();
        }
        #endregion
        #region Initialize
        private void Initialize()
        {
            // The player index is set to One here; the constructor that takes a PlayerIndex
            // overrides it after this call.
            content = new content_PlayerGameProgress();
            locked = new Dictionary<string, bool>();
            exp = new Dictionary<string, long>();
            level = new Dictionary<string, long>();
            SetPlayerIndex(PlayerIndex.One);
            check = 0;
            classing_win = 0;
            battle_win = 0;
        }
        #endregion
        #region check
        /// <summary>
        /// The serialized xml is secur, the system check XML file
        /// People can change our XML file
        /// Here's our check system
        /// </summary>

        public long Check()
        {
            long c;
            long br = this.content.battle_win;
            long cw = this.content.classing_win;
            // The win counters are folded in first. Each character then adds its experience and
            // level, weighted by the sine and cosine of an angle taken from the hash of its name.
            // A locked character also multiplies the running total, so the result depends on the
            // order in which the dictionary yields its keys.
            double ret = Math.Sqrt(br * cw) + circle;
            foreach (KeyValuePair<string, long> pair in this.exp)
            {
                // The remainder followed by Abs brings the hash into the range 0 through 1023.
                c = Math.Abs(pair.Key.GetHashCode() % circleq);
                ret += pair.Value * Math.Sin(circle + c);
                // level and locked must contain every key of exp, or their indexers throw
                // KeyNotFoundException.
                ret += level[pair.Key] * Math.Cos(circle + c);
                if (locked[pair.Key])
                {
                    ret *= Math.Sin(circle + c);
                }
            }
            ret = Math.Abs(ret);
            // A small total is multiplied up past the constant, and the next loop takes square
            // roots of a total beyond the long range, so the cast below stays in range.
            while (ret < circle)
            {
                ret *= circle;
            }
            while (ret > Int64.MaxValue)
            {
                ret = Math.Sqrt(ret);
            }
            return (long)ret;
        }
        #endregion
        #region getlevel
        /// <summary>
        /// Returns the level for a given exp value: the first n at which gauss_serie(n) * 1000
        /// exceeds exp, so under 1000 exp is level 1.
        /// </summary>
        public int getlevel(UInt64 exp)
        {
            int ret = 0;
            UInt64 threshold = 0;
            // The search starts at 0 with a zero threshold, so at least one step is always taken
            // and the lowest level returned is 1.
            while (threshold <= exp)
            {
                ret++;
                threshold = (UInt64)(DrunkHelper.gauss_serie(ret) * level_const);
            }
            return ret;
        }
        #endregion
        #region winloose
        /// <summary>
        /// Returns false for an unknown character. Exp is added, and on a level-up the new level
        /// is stored and a message is shown.
        /// </summary>
        private bool winloose(string name, int value)
        {
            if (!exp.ContainsKey(name))
            {
                return false;
            }
            else
            {
                // The new total is passed to getlevel as UInt64. This method only raises the
                // stored level and never lowers it, and the message names this object's player
                // index.
                exp[name] += value;
                int ret = getlevel((UInt64)(exp[name]));
                if (ret > level[name])
                {
                    level[name] = ret;
                    DrunkHelper.MsgBox("Yeah @ level : " + ret, pindex);
                }
                return true;
            }
        }
        #endregion
        #region win sources

        /// <param name="name">Character name</param>
        public bool win_multiplayer(string name)
        {
            return winloose(name, 100);
        }

        /// <param name="name">Character name</param>
        public bool win_battle(string name)
        {
            return winloose(name, 500);
        }

        /// <param name="name">Character name</param>
        public bool win_systemlink(string name)
        {
            return winloose(name, 100);
        }


        /// <summary>
        /// Player win a multiplayer versus other players ( XBOX LIVE MODE )
        /// </summary>
        /// <param name="name">Character name</param>
        public bool win_xboxlive(string name, int level1, int level2)
        {
            // Only a positive difference adds to the reward. If level1 exceeds level2 by 2, the
            // reward is 1000 * (1 + 2) = 3000 exp; if level1 is not above level2, it is 1000.
            int levelDifference = level1 - level2;
            if (levelDifference < 0)
            {
                levelDifference = 0;
            }

            return winloose(name, level_const * (1 + levelDifference));
        }
        #endregion
        #region CharacterList

        /// <summary>
        /// The names come from the locked dictionary, in its enumeration order.
        /// </summary>
        public List<string> CharactersList()
        {
            List<string> ret = new List<string>();
            foreach (KeyValuePair<string, bool> pair in locked)
            {
                ret.Add(pair.Key);
            }
            return ret;
        }
        #endregion
        #region Default
        public static PlayerGameProgress Default(List<string> CharactersList)
        {
            return Default(CharactersList, PlayerIndex.One);
        }
        /// <summary>
        /// Every listed character starts locked with 0 exp and level 1. Those of the four named
        /// characters that are listed are then unlocked.
        /// </summary>
        public static PlayerGameProgress Default(List<string> CharactersList, PlayerIndex pi)
        {
            PlayerGameProgress ret = new PlayerGameProgress(pi);
            foreach (string S in CharactersList)
            {
                // Add throws ArgumentException if a name appears twice in the list.
                ret.locked.Add(S, true);
                ret.exp.Add(S, 0);
                ret.level.Add(S, 1);
            }
            // Names missing from the list are skipped, so no entry is created for them.
            if (ret.locked.ContainsKey("Cristobal"))
                ret.locked["Cristobal"] = false;
            if (ret.locked.ContainsKey("Gandharva"))
                ret.locked["Gandharva"] = false;
            if (ret.locked.ContainsKey("Hurricane"))
                ret.locked["Hurricane"] = false;
            if (ret.locked.ContainsKey("Markany"))
                ret.locked["Markany"] = false;
            // Replaces the content object made by the constructor with one built from the
            // character count. SerializeXML later fills its arrays by index, once for each
            // character.
            ret.content = new content_PlayerGameProgress(CharactersList.Count);
            return ret;
        }
        #endregion
        #region Serializer
        public void SerializeXML(string path)
        {
            int count = this.locked.Values.Count;
            // The name order comes from locked, and exp and level are read by those names, so
            // index i in every saved array refers to the same character.
            this.content.names = this.locked.Keys.ToArray();

            for (int i = 0; i < count; i++)
            {
                this.content.locked[i] = locked[this.content.names[i]];
                this.content.exp[i] = exp[this.content.names[i]];
                this.content.level[i] = level[this.content.names[i]];
            }
            // The checksum is computed from the current dictionaries and counters just before
            // writing, so the saved value matches the saved data.
            this.content.check = this.Check();
            BaseSerializator.SerializeXML(path, content);
        }
        #endregion
        /// <summary>
        /// Returns a new object and leaves this one untouched. The stored check is loaded but not
        /// verified here; the new object keeps this one's player index.
        /// </summary>
        public PlayerGameProgress DeserializeXML(string path)
        {
            PlayerGameProgress ret = new PlayerGameProgress(pindex);
            content_PlayerGameProgress loaded = (content_PlayerGameProgress)BaseSerializator.DeserializeXML(path, typeof(content_PlayerGameProgress));
            // The loaded exp, locked and level arrays must be at least as long as names. A
            // repeated name makes Add throw.
            int count = loaded.names.Length;

            for (int i = 0; i < count; i++)
            {
                ret.exp.Add(loaded.names[i], loaded.exp[i]);
                ret.locked.Add(loaded.names[i], loaded.locked[i]);
                ret.level.Add(loaded.names[i], loaded.level[i]);
            }
            // The loaded object becomes the content, so the win counters and the stored check come
            // back with it.
            ret.content = loaded;
            return ret;
        }
    }
}
