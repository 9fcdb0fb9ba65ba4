using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using DrunkLib.Interfaces;
using DrunkLib.Util;
using System.IO;
using System.Xml.Serialization;

namespace DrunkLib.Audio
{
    [Serializable]
    public class content_DrunkSoundManager
    {
        public float BgVolume;
        public float SfxVolume;
    }

    public class DrunkSoundManager : DrunkXMLSerializable<DrunkSoundManager>
    {
        public DrunkSoundManager(string audioEngineFile, string waveBankFile, string soundBankFile)
        {
            // The data object must exist before the BgVolume and SfxVolume setters run, since they
            // write into it.
            AuxDataClass = new content_DrunkSoundManager();

            engine = new AudioEngine(audioEngineFile);
            wavebank = new WaveBank(engine, waveBankFile);
            soundbank = new SoundBank(engine, soundBankFile);
            SfxCue = null;
            playingCue = null;

            // Both volumes start at 1.0, which is the category's unchanged level.
            DefaultBgVolume = 1.0f;
            DefaultSfxVolume = 1.0f;
            BgVolume = DefaultBgVolume;
            SfxVolume = DefaultSfxVolume;

        }

        private AudioEngine engine = null;
        private WaveBank wavebank = null;
        private SoundBank soundbank = null;
        private Cue playingCue = null;
        private content_DrunkSoundManager AuxDataClass;

        /// <summary>
        /// Gets the default volume for BG music.
        /// </summary>
        [XmlIgnore]
        public float DefaultBgVolume { get; private set; }

        /// <summary>
        /// Gets the default volume for SFX.
        /// </summary>
        [XmlIgnore]
        public float DefaultSfxVolume { get; private set; }

        /// <summary>
        /// Gets the SfxCue that is currently playing, or the last effect that was played.
        /// </summary>
        [XmlIgnore]
        public Cue SfxCue { get; private set; }

        /// <summary>
        /// Gets/Sets the background music volume.
        /// </summary>
        public float BgVolume
        {
            get
            {
                return AuxDataClass.BgVolume;
            }
            set
            {
                // Volume is kept between 0 and 2, so a stored value of 3.5 becomes 2.0 and a
                // negative value becomes 0.
                float aux = MathHelper.Clamp(value, 0.0f, 2.0f);
                AuxDataClass.BgVolume = aux;
                // The volume is pushed to the engine category at once, so setting the property
                // changes what is playing.
                this.engine.GetCategory(General.XACT_Background).SetVolume(aux);
            }
        }

        /// <summary>
        /// Gets/Sets the SFX volume.
        /// </summary>
        public float SfxVolume { 
            get
            {
                return AuxDataClass.SfxVolume;
            }
            set
            {
                float aux = MathHelper.Clamp(value, 0.0f, 2.0f);
                AuxDataClass.SfxVolume = aux;
                this.engine.GetCategory(General.XACT_SFX).SetVolume(aux);
            }
        }

        #region Audio Methods

        /// <summary>
        /// Plays a background music with the entered name.
        /// </summary>
        /// <param name="BackgroundMusic">Name of the music.</param>
        /// <param name="StopMusicIfAlreadyInPlay">Indicates if the music should be reset if it is already playing--just in case you don't want
        /// to stop it, but just change the volume or Cue. Which is pretty weird... but possible</param>
        public void PlayBgMusic(string BackgroundMusic, bool StopMusicIfAlreadyInPlay)
        {
            bool sameCue = false;

            if (playingCue != null)
            {
                // A new cue is started when a reset is asked for, the name differs, or the old cue
                // has already stopped.
                if (StopMusicIfAlreadyInPlay || playingCue.Name != BackgroundMusic || playingCue.IsStopped)
                {
                    this.playingCue.Stop(AudioStopOptions.Immediate);
                    this.playingCue.Dispose();
                }
                else
                {
                    //Already playing this.
                    sameCue = true;
                }                
            }

            // The same track is already playing, so it keeps its position and no second cue is
            // created.
            if (sameCue) return;

            // A fresh cue is needed each time, because a stopped cue cannot be played again.
            this.playingCue = soundbank.GetCue(BackgroundMusic);    
            this.playingCue.Play();
        }

        /// <summary>
        /// Stops the current background music.
        /// </summary>
        public void StopBgMusic()
        {
            // Calling this before any music has played does nothing.
            if (playingCue == null) return;
            this.playingCue.Stop(AudioStopOptions.Immediate);
        }

        /// <summary>
        /// Needs to be called in the Dispose method from the DrunkGame.
        /// </summary>
        public void CueDispose()
        {
            if (playingCue != null && !playingCue.IsDisposed) playingCue.Dispose();
            if (SfxCue != null && !SfxCue.IsDisposed) SfxCue.Dispose();
        }

        /// <summary>
        /// Plays a SFX with the entered name.
        /// </summary>
        /// <param name="EffectName">SFX to Play.</param>
        public void PlaySFX(string EffectName)
        {
            // Only one effect plays at a time; starting a new one cuts off the previous effect.
            if (SfxCue != null)
            {
                SfxCue.Stop(AudioStopOptions.Immediate);
                SfxCue.Dispose();
            }
            this.SfxCue = soundbank.GetCue(EffectName);
            this.SfxCue.Play();
        }




        #endregion

        #region Serialization
        /// <summary>
        /// Serializes the DrunkSoundManager class as an XML file.
        /// </summary>
        /// <param name="path">Path of the file where the class will be stored.</param>
        public void SerializeXML(string path)
        {
            // Only the two volume values are written, not the audio engine or its banks.
            BaseSerializator.SerializeXML(path, this.AuxDataClass);
        }

        /// <summary>
        /// Deserializes and instantiates the XML serialized class as a DrunkSoundManager instance.
        /// This class does NOT load the audio assets and thus won't work if all other components in the game class
        /// don't already exist.
        /// </summary>
        /// <param name="path">Path of the serialized file.</param>
        /// <returns>An instance of the DrunkSoundManager class.</returns>
        public DrunkSoundManager DeserializeXML(string path)
        {
            content_DrunkSoundManager aux = (content_DrunkSoundManager)BaseSerializator.DeserializeXML(path, this.AuxDataClass.GetType());
            // The values go through the setters so they are clamped and applied to the engine
            // categories.
            this.BgVolume = aux.BgVolume;
            this.SfxVolume = aux.SfxVolume;
            // This updates and returns the same instance rather than creating a new one.
            return this;
        }
        #endregion
    }
    
}
