using DrunkLib.Core;
using DrunkLib.GameStates;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace DrunkExample
{
    /// <summary>
    /// The gameplay state: loads its level, puts the players of the pads passed in PLAYERINDEX
    /// (pad one when none) at the level's places, shows its background and plays its music.
    /// </summary>
    public class PlayGameState : DrunkGameState
    {
        readonly string levelName;

        public PlayGameState(string levelName)
        {
            this.levelName = levelName;
            StateType = GameStateType.Game;
            HasOSDMenu = true;
        }

        public Level Level { get; private set; }

        public override void LoadContent(ref ContentManager content)
        {
            if (!DrunkGame.Instance.LoadedLevels.ContainsKey(levelName))
                DrunkGame.Instance.LoadedLevels.Add(levelName, content.Load<Level>(DrunkGame.LevelsAssetPath + levelName));
            Level = DrunkGame.Instance.LoadedLevels[levelName];
            StateBgMusic = Level.BgMusic;
            Level.Background.IsDrawEnabled = true;
            if (!ContainsObject(Level.Background.Name))
                AddGameObject(Level.Background, true);

            string pads;
            if (!GameStateVars.TryGetValue("PLAYERINDEX", out pads) || string.IsNullOrEmpty(pads))
                pads = PlayerIndex.One.ToString();
            int slot = 0;
            foreach (string pad in pads.Split(SysStrConstants.SEP_SYM[0], System.StringSplitOptions.RemoveEmptyEntries))
            {
                DrunkGamePlayer player = DrunkGame.Instance.GamePlayersList[(int)System.Enum.Parse<PlayerIndex>(pad)];
                if (string.IsNullOrEmpty(player.CharacterName))
                    player.CharacterName = "Ninja";
                player.Position = Level.PlayerPos[slot];
                player.GamerTagPos = Level.GamerTagPos[slot];
                player.GamerTagImgPos = Level.GamerTagImgPos[slot];
                AddGameObject(player, true);
                player.LoadContent(ref content);
                player.Character.Position = player.Position;
                player.Character.UpdateParams();
                slot++;
            }
            base.LoadContent(ref content);
        }
    }
}
