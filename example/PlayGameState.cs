using System.Collections.Generic;
using Audio3D;
using DrunkLib.Core;
using DrunkLib.GameStates;
using DrunkLib.Graphics2D;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace DrunkExample
{
    /// <summary>
    /// The gameplay state: loads its level, puts the players of the pads passed in PLAYERINDEX
    /// (pad one when none) at the level's places, shows its background and objects and plays its
    /// music; a sound source moves through it.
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

        /// <summary>The moving sound source, heard through the game's AudioHandler.</summary>
        public readonly MovingEmitter Emitter = new MovingEmitter();
        public Cue EmitterCue { get; private set; }

        public override void LoadContent(ref ContentManager content)
        {
            if (!DrunkGame.Instance.LoadedLevels.ContainsKey(levelName))
                DrunkGame.Instance.LoadedLevels.Add(levelName, content.Load<Level>(DrunkGame.LevelsAssetPath + levelName));
            Level = DrunkGame.Instance.LoadedLevels[levelName];
            StateBgMusic = Level.BgMusic;
            Level.Background.IsDrawEnabled = true;
            if (!ContainsObject(Level.Background.Name))
                AddGameObject(Level.Background, true);
            AddGameObjectList(content.Load<List<Drunk2DGameObject>>(DrunkGame.LevelsAssetPath + levelName + "Objects"), true);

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

        public override void Update(ref GameTime gameTime)
        {
            Emitter.Position += Emitter.Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The cue is short: once it has stopped and the handler has disposed of it (recycling
            // its holder), the next one is played. (Waiting for the disposal matters on MonoGame,
            // where a new cue of the same name makes the stopped one read as playing again.)
            if (EmitterCue == null || EmitterCue.IsDisposed)
                EmitterCue = ((ExampleGame)DrunkGame.Instance).Audio.Play3DCue("Emitter", Emitter);
            base.Update(ref gameTime);
        }
    }

    /// <summary>A sound source moving to the right at one unit a second.</summary>
    public class MovingEmitter : IAudioEmitter
    {
        public Vector3 Position { get; set; }
        public Vector3 Forward { get { return Vector3.Forward; } }
        public Vector3 Up { get { return Vector3.Up; } }
        public Vector3 Velocity { get { return Vector3.Right; } }
    }
}
