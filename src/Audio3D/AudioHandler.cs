using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
namespace Audio3D
{
    /// <summary>
    /// Provides all 3D audio related functions to the game.
    /// </summary>
    public class AudioHandler : GameComponent
    {
        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;
        AudioListener listener = new AudioListener();
        AudioEmitter emitter = new AudioEmitter();
        List<Sound> activeSounds = new List<Sound>();
        Stack<Sound> inactiveSounds = new Stack<Sound>();

        /// <summary>
        /// Creates a new AudioHandler.
        /// </summary>
        /// <param name="game">Reference to the Game class this
        /// component is associated with.</param>
        public AudioHandler(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Provides access to the AudioListener for setting the 
        /// listeners position.
        /// </summary>
        public AudioListener Listener
        {
            get { return listener; }
        }

        /// <summary>
        /// Initializes audio engine, sound bank, and wave bank.
        /// </summary>
        public override void Initialize()
        {
            // The content paths are relative to the working directory, so this fails if the game
            // is started from elsewhere.
            audioEngine = new AudioEngine(@"Content\Sound\withoutspaces.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Sound\soundeffects.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Sound\selections.xsb");
            base.Initialize();
        }

        /// <summary>
        /// Unloads audio engine, sound bank, and wave bank.
        /// </summary>
        /// <param name="disposing">True if the component is to be 
        /// disposed of.</param>
        protected override void Dispose(bool disposing)
        {
            // The finally block lets the base component dispose even if releasing a bank throws.
            try
            {
                if (disposing)
                {
                    // The sound bank and wave bank are released before the engine they were
                    // created from.
                    soundBank.Dispose();
                    waveBank.Dispose();
                    audioEngine.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }

        }

        /// <summary>
        /// Updates all 3D objects in the game and removes all completed3D sounds from memory
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            int i = 0;
            // The index only advances when a sound is kept, because RemoveAt shifts the next sound
            // into the current slot.
            while (i < activeSounds.Count)
            {
                Sound s = activeSounds[i];
                if (s.Cue.IsStopped)
                {
                    // A stopped cue cannot be replayed, so it is disposed and only the Sound
                    // holder is pooled for reuse.
                    s.Cue.Dispose(); // Dispose of consumed Cues
                    inactiveSounds.Push(s); // So they can be re-used
                    activeSounds.RemoveAt(i);
                }
                else
                {

                    UpdateCue(s);
                    i++;
                }
            }
            // The engine must be updated every frame for the Apply3D changes and cue state to take
            // effect.
            audioEngine.Update();
            base.Update(gameTime);
        }

        /// <summary>
        /// Plays a 3D sound from the sound bank.
        /// </summary>
        /// <param name="cueName">The name of the sound to play.</param>
        /// <param name="emitter">Source for the sound.</param>
        /// <returns>The sound that is playing.</returns>
        public Cue Play3DCue(string cueName, IAudioEmitter emitter)
        {
            Sound sound;
            // Pooled Sound holders are reused to avoid allocating one per played cue.
            if (inactiveSounds.Count > 0)
            {
                //Use old sounds if we have then
                sound = inactiveSounds.Pop();
            }
            else
            {
                //Make new ones if we don't
                sound = new Sound();
            }
            //Retrieve and play our sounds
            sound.Cue = soundBank.GetCue(cueName);
            sound.Emitter = emitter;
            // The 3D settings are applied before Play so the cue does not start at a default
            // position.
            UpdateCue(sound);
            sound.Cue.Play();
            //Store the sound and its emitter in the active list
            activeSounds.Add(sound);
            return sound.Cue;
        }

        /// <summary>
        /// Updates the given sounds 3D position
        /// </summary>
        private void UpdateCue(Sound sound)
        {
            // One shared AudioEmitter is refilled for each sound, because Apply3D needs the XNA
            // type rather than the game's IAudioEmitter.
            emitter.Position = sound.Emitter.Position;
            emitter.Forward = sound.Emitter.Forward;
            emitter.Up = sound.Emitter.Up;
            emitter.Velocity = sound.Emitter.Velocity;

            //Compute sound properties with new information
            sound.Cue.Apply3D(listener, emitter);
        }

        /// <summary>
        /// Stores information about a currently playing sound.
        /// </summary>
        class Sound
        {
            //Currently active cue
            public Cue Cue;
            //Emitter creating the sound
            public IAudioEmitter Emitter;
        }
    }
}
