/*
 * Holds one level's data: its name, background music, a background sprite and three int-keyed
 * tables of positions for players, gamertags and gamertag images. Every member except LevelName
 * carries an XNA ContentSerializer attribute marking it optional, so level data may leave those
 * members out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using DrunkLib.Graphics2D;

namespace DrunkLib.Core
{
    public class Level
    {
        private string theLevelName;
        private string bgMusic;
        private Dictionary<int, Vector2> dictPlayerPos;
        private Dictionary<int, Vector2> dictGamerTagPos;
        private Dictionary<int, Vector2> dictGamerTagImgPos;
        private BackgroundSprite background;

        /// <summary>
        /// A new Level starts with empty strings and empty tables rather than null ones. Background
        /// stays null.
        /// </summary>
        public Level()
        {
            LevelName = string.Empty;
            BgMusic = string.Empty;
            PlayerPos = new Dictionary<int, Vector2>();
            GamerTagPos = new Dictionary<int, Vector2>();
            GamerTagImgPos = new Dictionary<int, Vector2>();
        }

        /// <summary>
        /// The copy shares the three dictionaries with the source rather than copying them, so a
        /// position added through one shows in the other. Background is not copied and stays null.
        /// </summary>
        public Level(Level previousInstance)
        {
            LevelName = previousInstance.LevelName;
            BgMusic = previousInstance.BgMusic;
            PlayerPos = previousInstance.PlayerPos;
            GamerTagPos = previousInstance.GamerTagPos;
            GamerTagImgPos = previousInstance.GamerTagImgPos;
        }

        public string LevelName
        {
            get { return theLevelName; }
            set { theLevelName = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public string BgMusic
        {
            get { return bgMusic; }
            set { bgMusic = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public Dictionary<int, Vector2> PlayerPos
        {
            get { return dictPlayerPos; }
            set { dictPlayerPos = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public Dictionary<int, Vector2> GamerTagPos
        {
            get { return dictGamerTagPos; }
            set { dictGamerTagPos = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public Dictionary<int, Vector2> GamerTagImgPos
        {
            get { return dictGamerTagImgPos; }
            set { dictGamerTagImgPos = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public BackgroundSprite Background
        {
            get { return background; }
            set { background = value; }
        }

    }
}
