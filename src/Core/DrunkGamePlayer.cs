using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DrunkLib.Input;
using DrunkLib.Graphics2D;

namespace DrunkLib.Core
{
    /// <summary>
    /// Represends a player in the game. Contains infos about his gamer tag, his character 
    /// </summary>
    public class DrunkGamePlayer : Drunk2DGameObject
    {
        #region Fields
        PlayerIndex mPlayerIndex;
        InputManager mInputHandler;
        Texture2D mGamerTagImg;
        Character2D mCharacter;
        string mCharacterName;
        bool mIsGuest;
        Vector2 mGamerTagImgPos;
        Vector2 mGamerTagPos;
        bool mDrawGamerTag;
        #endregion

        protected DrunkGamePlayer(PlayerIndex idx)
        {
            PlayerIndex = idx;
            CharacterName = String.Empty;
            // A negative index marks a player without a controller, so InputHandler stays null for
            // it; subclasses must check before use.
            if(Convert.ToInt32(PlayerIndex) >= 0)
                InputHandler = new InputManager(DrunkGame.Instance, PlayerIndex,5);            
            IsDrawEnabled = true;
            IsUpdateEnabled = true;
            DrawGamerTag = false;
            GamerTagImgPos = Vector2.Zero;
            GamerTagPos = Vector2.Zero;
            GamerTagImg = null;
            Character = null;
            IsGuestPlayer = true;
        }

        #region Properties
        /// <summary>
        /// Player Index which represents the gamer
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return mPlayerIndex; }
            private set { mPlayerIndex = value; }
        }

        /// <summary>
        /// Input handler to fetch the actions the player is trying to do
        /// </summary>
        protected InputManager InputHandler
        {
            get { return mInputHandler; }
            set { mInputHandler = value; }
        }

        /// <summary>
        /// Gamer Tag of the current player, which is a picture of his GamerPic
        /// </summary>
        public Texture2D GamerTagImg
        {
            get { return mGamerTagImg; }
            set { mGamerTagImg = value; }
        }

        /// <summary>
        /// 2D Character, which is the character handled by the current player
        /// </summary>
        public Character2D Character
        {
            get { return mCharacter; }
            private set { mCharacter = value; }
        }

        /// <summary>
        /// The name of the Character of the player, which is required to load graphics and animations
        /// </summary>
        public string CharacterName
        {
            get { return mCharacterName; }
            set { mCharacterName = value; }
        }

        /// <summary>
        /// Determine if this player is the guest player
        /// </summary>
        public bool IsGuestPlayer
        {
            get { return mIsGuest; }
            set { mIsGuest = value; }
        }

        /// <summary>
        /// Gamertag image position in the screen
        /// </summary>
        public Vector2 GamerTagImgPos
        {
            get { return mGamerTagImgPos; }
            set { mGamerTagImgPos = value; }
        }

        /// <summary>
        /// Gamertag position in the screen
        /// </summary>
        public Vector2 GamerTagPos
        {
            get { return mGamerTagPos; }
            set { mGamerTagPos = value; }
        }

        /// <summary>
        /// Determine if draw the gamer tag
        /// </summary>
        protected bool DrawGamerTag
        {
            get { return mDrawGamerTag; }
            set { mDrawGamerTag = value; }
        }
        #endregion

        #region Load and Unload
        /// <summary>
        /// Load the Character in XNA content given in input, and add it to the active game state.
        /// </summary>
        /// <param name="content">Content Manager of XNA pipeline</param>
        public override void LoadContent(ref ContentManager content)
        {
            // Check if the game has already loaded this character
            if (!DrunkGame.Instance.LoadedCharacters.ContainsKey(CharacterName))
            {
                string path = DrunkLib.Util.Localization.Lang.CharactersPath;
                DrunkGame.Instance.LoadedCharacters.Add(CharacterName, content.Load<Character2D>(path + CharacterName));
            }
            //Create a new character based on the already loaded one
            Character = new Character2D(DrunkGame.Instance.LoadedCharacters[CharacterName]);
            // The copy must load its own content before it is added to the active state, which
            // will update and draw it.
            Character.LoadContent(ref content);

            // Add just loaded character to the active game state
            DrunkGame.Instance.DrunkGameStateManager.GetActiveState().AddGameObject(Character, false);
            base.LoadContent(ref content);
        }

        /// <summary>
        /// Dispose the Gamer Tag image in this object
        /// </summary>
        public override void UnloadContent()
        {
            if (GamerTagImg != null)
            {
                if (!GamerTagImg.IsDisposed)
                {
                    GamerTagImg.Dispose();
                }
                GamerTagImg = null;
            }
        }
        #endregion

        #region GameLoop Methods
        public override void Update(ref GameTime gameTime){ }
        /// <summary>
        /// Draw the Gamer Tag picture and the Gamer Tag name
        /// </summary>
        /// <param name="gameTime">Structure for the timing values</param>
        public override void Draw(ref GameTime gameTime)
        {
            if (DrawGamerTag)
            {
                string myName = "";
                // Players with a controller show Name; players without one (negative index) show
                // CharacterName.
                if (Convert.ToInt32(PlayerIndex) >= 0)
                    myName = Name;
                else
                    myName = CharacterName;
                // The three replacements run in sequence, so a result from one check can be
                // matched again by a later check.
                if (myName == DrunkLib.Util.Localization.Lang.Supporters)
                    myName = DrunkLib.Util.Localization.Lang.chrName1;
                if (myName == DrunkLib.Util.Localization.Lang.chrName2)
                    myName = DrunkLib.Util.Localization.Lang.chrName3;
                if (myName == DrunkLib.Util.Localization.Lang.chrName4)
                    myName = DrunkLib.Util.Localization.Lang.chrName5;
                DrunkGame.Instance.SpriteBatch.DrawString(DrunkGame.Instance.InGameFont, myName, GamerTagPos, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.2f);
            }
            if (GamerTagImg != null)
            {
                // Depth 0.2 places the name and picture above layers with greater depth under
                // BackToFront sorting.
                DrunkGame.Instance.SpriteBatch.Draw(GamerTagImg, GamerTagImgPos, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.2f);
            }
        }
        #endregion

        #region Extra Methods
        public virtual void ResetGamePlayerScore()
        { }
        #endregion
    }
}
