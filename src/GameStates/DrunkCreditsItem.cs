/*
 * Holds one credits line. Text, FontName and FontColor come from the content file. Position,
 * IsDrawEnabled and Passed carry runtime scroll state and are kept out of serialization.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrunkLib.GameStates
{
    public class DrunkCreditsItem
    {
        private string text;
        private string fontName;
        private Color fontColor;
        private Vector2 position;
        private bool isDrawEnabled;
        private bool passed;

        /// <summary>
        /// These defaults stand wherever content omits the optional fields: the font
        /// MessageTextFont and the color white.
        /// </summary>
        public DrunkCreditsItem()
        {
            Text = string.Empty;
            FontName = "MessageTextFont";
            Position = Vector2.Zero;
            IsDrawEnabled = false;
            Passed = false;
            FontColor = Color.White;
        }

        #region Properties
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Optional, so content may leave it out. Text has no such attribute, so the content
        /// serializer requires it.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string FontName
        {
            get { return fontName; }
            set { fontName = value; }
        }

        [ContentSerializer(Optional = true)]
        public Color FontColor
        {
            get { return fontColor; }
            set { fontColor = value; }
        }
        #endregion

        #region Ignore serialization
        /// <summary>
        /// CreditsGameState sets this on every LoadContent and moves it each Update.
        /// </summary>
        [ContentSerializerIgnore]
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        [ContentSerializerIgnore]
        public bool IsDrawEnabled
        {
            get { return isDrawEnabled; }
            set { isDrawEnabled = value; }
        }

        [ContentSerializerIgnore]
        public bool Passed
        {
            get { return passed; }
            set { passed = value; }
        }
        #endregion
    }   
}
