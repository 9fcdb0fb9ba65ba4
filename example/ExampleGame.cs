using System.Collections.Generic;
using DrunkLib.Core;
using DrunkLib.GameStates;
using DrunkLib.Graphics2D;
using DrunkLib.Util;
using Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrunkExample
{
    /// <summary>
    /// One short game on the library: the host hands it its states, players, characters, levels
    /// and progress, then runs.
    /// </summary>
    public class ExampleGame : DrunkGame
    {
        public const string TitleState = "Title";
        public const string SlideShowState = "Intro";
        public const string CreditsState = "Credits";
        public const string PlayState = "Play";

        /// <param name="debugOverlay">Shows the FPS counter and the console lines.</param>
        public ExampleGame(bool debugOverlay = false) : base(1280, 720)
        {
            ShowFPS = debugOverlay;
            ShowConsole = debugOverlay;
            Audio = new Audio3D.AudioHandler(this);
            Components.Add(Audio);
        }

        /// <summary>3D sound, with its own banks.</summary>
        public readonly Audio3D.AudioHandler Audio;

        protected override void LoadContent()
        {
            List<string> characters = GetEnumValues<CharactersNames>().ConvertAll(c => c.ToString());
            characters.AddRange(new[] { "Cristobal", "Gandharva", "Hurricane", "Markany" });
            GenericProgress = PlayerGameProgress.Default(characters);
            GenericProgress.locked[CharactersNames.Ninja.ToString()] = false;

            // Slots 0 to 3 are the local pads, slot 4 the remote gamer of a network session.
            for (int i = 0; i < 4; i++)
                GamePlayersList.Add(i, new ExamplePlayer((PlayerIndex)i));
            GamePlayersList.Add(4, new ExamplePlayer((PlayerIndex)(-1)));

            LoadedCharacters.Add("Ninja", Content.Load<Character2D>(CharactersAssetPath + "Ninja"));
            // A locked character: the character selection shows it black and refuses it.
            LoadedCharacters.Add("Alien", Content.Load<Character2D>(CharactersAssetPath + "Alien"));

            GameTitleGameState title = new GameTitleGameState();
            title.StateName = TitleState;
            title.NextGameState = ContentEnums.STARTMENU;
            title.GameTitleImage = Content.Load<Texture2D>("Graphics2D/TitleScreen/Title");
            title.IsActive = true;
            DrunkGameStateManager.AddGameState(title);

            MenuGameState menu = new MenuGameState("Menus/StartMenu");
            menu.StateName = ContentEnums.STARTMENU;
            menu.StateBgMusic = "MenuMusic";
            // The network character selection shows this console's and the other console's
            // characters here (CharacterSelectorEntry.LinkedTo).
            menu.AddGameObject(new BackgroundSprite { Name = "CharSel1Sprite", AssetPath = "Graphics2D/LoadingScreen/", Position = new Vector2(700, 200) }, true);
            menu.AddGameObject(new BackgroundSprite { Name = "CharSel2Sprite", AssetPath = "Graphics2D/LoadingScreen/", Position = new Vector2(900, 200) }, true);
            DrunkGameStateManager.AddGameState(menu);

            SlideShowGameState slides = new SlideShowGameState();
            slides.StateName = SlideShowState;
            slides.SlideShowName = "Intro";
            slides.NextGameState = ContentEnums.STARTMENU;
            DrunkGameStateManager.AddGameState(slides);

            CreditsGameState credits = new CreditsGameState();
            credits.StateName = CreditsState;
            credits.NextGameState = ContentEnums.STARTMENU;
            BackgroundSprite crowd = new BackgroundSprite();
            crowd.Name = "CreditsCrowd";
            crowd.AssetName = "CreditsCrowd";
            credits.AddGameObject(crowd, true);
            DrunkGameStateManager.AddGameState(credits);

            PlayGameState play = new PlayGameState("Bar");
            play.StateName = PlayState;
            DrunkGameStateManager.AddGameState(play);

            base.LoadContent();
        }
    }
}
