using System;
using System.IO.Compression;
using System.Threading;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using DrunkLib.Util;
using DrunkLib.Input;
using DrunkLib.Audio;
using DrunkLib.GameStates;
using DrunkLib.Graphics2D;
using DrunkLib.Network;

namespace DrunkLib.Core
{
    /// <summary>
    /// Represents part of the game code where most of the common code is stored.
    /// </summary>
    public class DrunkGame : Game
    {
        #region Assets paths
        /// <summary>
        /// Asset folder prefixes end in a backslash so a file name can be appended directly;
        /// SoundAssetPath alone is rooted at the content directory.
        /// </summary>
        public const string GraphicsAssetPath = "Graphics\\";
        public const string FontsAssetPath = "Fonts\\";
        public const string LevelsAssetPath = "Levels\\";
        public const string SoundAssetPath = "Content\\Sound\\";
        public const string BackgroundsAssetPath = "Backgrounds\\";
        public const string CharactersAssetPath = "Characters\\";
        public const string OtherAssetPath = "OtherElements\\";
        #endregion

        #region Fields
        protected GraphicsDeviceManager mGraphicsDeviceMgr;
        public DrunkLib.Util.BufferCircolareStr Output;

        bool IsInTrialMode;
        Vector2 GamerOnePosition;
        Vector2 PlayerInfoPosition;
        Thread XBoxNetSession;
        float tGameElapsedTime;
        float fCurrentFps;
        static DrunkGame instance;
        static volatile bool sessionThreadRunning;
        bool FPS;
        bool Console;

        RemoteLoggerClient mLogger;
        DrunkSpriteBatch mSpriteBatch;
        InputManager mInputHandler;
        DrunkSoundManager mSoundMgr;
        DrunkGameStateManager mGameStateManager;
        SpriteFont mDrunkFont;
        SpriteFont mInGameFont;
        Dictionary<int, DrunkGamePlayer> mGamePlayer;
        Dictionary<string, Character2D> mCharacterDictionary;
        Dictionary<string, Level> mLevelDictionary;
        Dictionary<PlayerIndex, PlayerGameProgress> gameProgressMap;
        Dictionary<PlayerIndex, StorageContainer> storageContainerMap;
        PlayerGameProgress mGameProgress;
        #endregion

        #region Constructor
        /// <summary>
        /// Sets the static Instance first, so members reached through DrunkGame.Instance during
        /// construction see this object; a second game would replace it.
        /// </summary>
        protected DrunkGame(int preferredScreenWidth, int preferredScreenHeight)
        {
            instance = this;
            // The debug console keeps the last 20 lines; Draw shows Output.Dump() whenever the FPS
            // counter or the console is enabled.
            Output = new Util.BufferCircolareStr(20);
            mGraphicsDeviceMgr = new GraphicsDeviceManager(this);
            Content.RootDirectory = DrunkLib.Util.Localization.Lang.AssetsRootDirectory;
            FPS = false;
            Console = false;

            IsInTrialMode = false;

            // The dictionaries are created here, before Initialize, so players and content loaders
            // can add entries even if they run early.
            GamePlayersList = new Dictionary<int, DrunkGamePlayer>();
            LoadedCharacters = new Dictionary<string, Character2D>();
            LoadedLevels = new Dictionary<string, Level>();
            Progress = new Dictionary<PlayerIndex, PlayerGameProgress>();
            Container = new Dictionary<PlayerIndex, StorageContainer>();

            // Set some parameters in graphics device manager.
            mGraphicsDeviceMgr.PreferredBackBufferHeight = preferredScreenHeight;
            mGraphicsDeviceMgr.PreferredBackBufferWidth = preferredScreenWidth;

            // Applies the preferred back buffer size immediately rather than waiting for the first
            // frame.
            mGraphicsDeviceMgr.ApplyChanges();
            
            // Add gamer services.
            Components.Add(new GamerServicesComponent(this));
        }
        #endregion

        #region Properties
        protected bool ShowFPS
        {
            get { return FPS; }
            set { FPS = value; }
        }

        protected bool ShowConsole
        {
            get { return Console; }
            set { Console = value; }
        }

        public RemoteLoggerClient LoggerClient
        {
            get { return mLogger;}
            private set { mLogger = value; }
        }

        public DrunkSpriteBatch SpriteBatch
        {
            get { return mSpriteBatch; }
            private set { mSpriteBatch = value; }
        }

        public InputManager InputHandler
        {
            get { return mInputHandler; }
            private set { mInputHandler = value; }
        }

        public DrunkSoundManager SoundManager
        {
            get { return mSoundMgr; }
            private set { mSoundMgr = value; }
        }  

        public DrunkGameStateManager DrunkGameStateManager
        {
            get { return mGameStateManager; }
            private set { mGameStateManager = value; }
        }

        public SpriteFont DrunkFont
        {
            get { return mDrunkFont; }
            private set { mDrunkFont = value; }
        }

        public SpriteFont InGameFont
        {
            get { return mInGameFont; }
            private set { mInGameFont = value; }
        }

        public Dictionary<int, DrunkGamePlayer> GamePlayersList
        {
            get { return mGamePlayer; }
            protected set { mGamePlayer = value; }
        }

        public Dictionary<string, Character2D> LoadedCharacters
        {
            get { return mCharacterDictionary; }
            set { mCharacterDictionary = value; }
        }

        public Dictionary<string, Level> LoadedLevels
        {
            get { return mLevelDictionary; }
            set { mLevelDictionary = value; }            
        }

        public Dictionary<PlayerIndex, PlayerGameProgress> Progress
        {
            get { return gameProgressMap; }
            set { gameProgressMap = value; }
        }

        public Dictionary<PlayerIndex, StorageContainer> Container
        {
            get { return storageContainerMap; }
            set { storageContainerMap = value; }
        }

        public PlayerGameProgress GenericProgress
        {
            get { return mGameProgress; }
            set { mGameProgress = value; }
        }

        public static DrunkGame Instance 
        {
            get { return instance; } 
        }

        /// <summary>
        /// Keeps the local flag and Guide.SimulateTrialMode in step; set it through this property
        /// only, or the two drift apart.
        /// </summary>
        public bool SimulateTrialMode
        {
            get { return IsInTrialMode; }
            set
            {
                this.IsInTrialMode = value;
                Guide.SimulateTrialMode = value;
            }
        }
        #endregion

        #region Extra Functions
        /// <summary>
        /// Return the list of values in List format, based on a enumeration type given in input.
        /// </summary>
        /// <typeparam name="T">Any kind of Enumeration Type</typeparam>
        /// <returns>List of values based on the given Enueration</returns>
        public List<T> GetEnumValues<T>()
        {
            Type type = typeof(T);
            List<T> values = new List<T>();
            if (type.IsEnum)
            {
                System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                foreach (System.Reflection.FieldInfo fieldInfo in fields)
                {
                    values.Add((T)fieldInfo.GetValue(null));
                }
            }
            return values;
        }

        /// <summary>
        /// Register to an event happened in the class given in input (EventFrom) triggered on the method given in input (methodName)
        /// of the class given in input (MethodTo)
        /// </summary>
        /// <param name="EventFrom">Object to subscribe to the event</param>
        /// <param name="MethodTo">Object that will handle the event</param>
        /// <param name="eventName">Name of the event to subscribe to</param>
        /// <param name="methodName">Method that will be triggered by the event, found in MethodTo Object</param>
        public void RegisterEvent(object EventFrom, object MethodTo, string eventName, string methodName)
        {
            System.Reflection.EventInfo eventInfo = EventFrom.GetType().GetEvent(eventName);
            System.Reflection.MethodInfo methodInfo = MethodTo.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            Delegate eDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, MethodTo, methodInfo);
            eventInfo.AddEventHandler(EventFrom, eDelegate);
        }

        /// <summary>
        /// Unregister to an event happened in the class given in input (EventFrom) triggered on the method given in input (methodName)
        /// of the class given in input (MethodTo)
        /// </summary>
        /// <param name="EventFrom">Object to unsubscribe to the event</param>
        /// <param name="MethodTo">Object that will unhandle the event</param>
        /// <param name="eventName">Name of the event to unsubscribe to</param>
        /// <param name="methodName">Method that will be not triggered by the event, found in the MethodTo Object</param>
        public void UnregisterEvent(object EventFrom, object MethodTo, string eventName, string methodName)
        {
            System.Reflection.EventInfo eventInfo = EventFrom.GetType().GetEvent(eventName);

            System.Reflection.MethodInfo methodInfo = MethodTo.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            Delegate eDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, MethodTo, methodInfo);
            eventInfo.RemoveEventHandler(EventFrom, eDelegate);
        }
        #endregion

        #region Initialization Methods
        /// <summary>
        /// Initiliaze the Drunk Game Lib
        /// </summary>
        protected override void Initialize()
        {
            // Copies the viewport at initialization; DrunkSpriteBatch keeps this rectangle, so
            // later viewport changes do not reach it.
            Rectangle rect = new Rectangle(GraphicsDevice.Viewport.X, GraphicsDevice.Viewport.Y, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            this.SpriteBatch = new DrunkSpriteBatch(GraphicsDevice, rect);
            this.DrunkGameStateManager = new DrunkGameStateManager();
            this.LoggerClient = new RemoteLoggerClient();
            this.SoundManager = new DrunkSoundManager(DrunkLib.Util.Localization.Lang.ContentSoundRootDirectory + DrunkLib.Util.Localization.Lang.ContentSoundXGSFilename, DrunkLib.Util.Localization.Lang.ContentSoundRootDirectory + DrunkLib.Util.Localization.Lang.ContentSoundWaveBankFilename, DrunkLib.Util.Localization.Lang.ContentSoundRootDirectory + DrunkLib.Util.Localization.Lang.ContentSoundSoundBankFilename);
            // Player index -1 is outside the PlayerIndex range. DrunkGamePlayer creates per-player
            // input only for indices of 0 and above, so this handler is separate from those.
            this.InputHandler = new InputManager(this, (PlayerIndex)(-1), 5);           
            // base.Initialize runs after the managers exist, because it calls LoadContent, which
            // uses them.
            base.Initialize();
        }

        #region LoadContent - UnloadContent
        /// <summary>
        /// Load the content of the game, which are font for the interface, and all stuff provided by the drunk game state manager.
        /// </summary>
        protected override void LoadContent()
        {
            // DrunkFont is loaded only when FPS or console display is already on. Turning ShowFPS
            // on after LoadContent leaves it null when Draw uses it.
            if (ShowFPS || ShowConsole)
                this.DrunkFont = Content.Load<SpriteFont>(DrunkLib.Util.Localization.Lang.ContentFontsFolder + DrunkLib.Util.Localization.Lang.ContentFNTDrunkFilename);
            this.InGameFont = Content.Load<SpriteFont>(DrunkLib.Util.Localization.Lang.ContentFontsFolder + DrunkLib.Util.Localization.Lang.ContentFNTInGameFilename);
            GamerOnePosition = new Vector2(mGraphicsDeviceMgr.GraphicsDevice.Viewport.Width * 0.5f, mGraphicsDeviceMgr.GraphicsDevice.Viewport.Height * 0.5f);
            ContentManager mgr = Content;
            // States and the sprite batch load content before the network thread starts, so the
            // session loop begins only after assets are ready.
            DrunkGameStateManager.LoadContent(ref mgr);
            SpriteBatch.LoadContent(ref mgr);
            base.LoadContent();
            this.XBoxNetSession = new Thread(new ThreadStart(XBoxNetSessionThread));
            // A background thread, so it never keeps the process alive on its own.
            XBoxNetSession.IsBackground = true;
            sessionThreadRunning = true;
            // Below-normal priority keeps the busy session loop from starving the game thread.
            XBoxNetSession.Priority = ThreadPriority.BelowNormal;
            XBoxNetSession.Start();
        }


        /// <summary>
        /// Unload the content of the game, disposing the sound manager as well as the drunk game state manager
        /// </summary>
        protected override void UnloadContent()
        {
            SoundManager.CueDispose();            
            DrunkGameStateManager.UnloadContent();
            SpriteBatch.UnloadContent();
            // Ends the session loop; without it the thread keeps running after the content is
            // unloaded.
            sessionThreadRunning = false;
            XBoxNetSession.Join();
            base.UnloadContent();
        }
        #endregion
        #endregion

        #region GameLoopMethod
        /// <summary>
        /// Update call, which called game state manager update method.
        /// </summary>
        /// <param name="gameTime">An object which store some information about time</param>
        protected override void Update(GameTime gameTime)
        {
            DrunkGameStateManager.Update(ref gameTime);
            LoggerClient.Update(ref gameTime);
            // Runs every frame after the states update, so message boxes queued during this update
            // are handled in the same frame.
            DrunkHelper.spoolMsgBox();
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw the FPS value, if enabled, and draw the game (through the game state manager)
        /// </summary>
        /// <param name="gameTime">An object which store some information about time</param>
        protected override void Draw(GameTime gameTime)
        {
            // Present to game window all entities handled by the sprite batch
            GraphicsDevice.Clear(Color.Black);
            // BackToFront sorting means layer depth, not call order, decides overlap. The gamer
            // tag's depth of 0.2 and the debug text's depth of 0 rely on this.
            SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
            SpriteBatch.DrawHorizontalsStrips();
            if (ShowFPS || ShowConsole)
            {
                // Calculate FPS and show it on the screen.
                tGameElapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (tGameElapsedTime > 80)
                {
                    float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // Instantaneous rate from the last frame only. For example, a frame of 0.016 s
                    // shows 62.5 FPS.
                    fCurrentFps = 1.0f / seconds;
                    tGameElapsedTime = 0;
                }
                string fps;
                // While the Guide is open, the FPS slot shows a localized label instead of a rate.
                if (Guide.IsVisible)
                    fps = DrunkLib.Util.Localization.Lang.wdgtSimTrialForMenu;
                else
                    fps = DrunkLib.Util.Localization.Lang.FPSValueLabel + fCurrentFps.ToString(DrunkLib.Util.Localization.Lang.FormatFloatValue);
                if (ShowFPS)
                    SpriteBatch.DrawString(DrunkFont, fps, new Vector2(mGraphicsDeviceMgr.GraphicsDevice.Viewport.Width / 2, 0), Color.Red, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                string currentValues = Output.Dump();
                SpriteBatch.DrawString(DrunkFont, currentValues, new Vector2(mGraphicsDeviceMgr.GraphicsDevice.Viewport.Width / 20, mGraphicsDeviceMgr.GraphicsDevice.Viewport.Height / 20), Color.BlueViolet, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);  
            }
            DrunkGameStateManager.Draw(ref gameTime);
            SpriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion

        #region Extra Methods
        /// <summary>
        /// Trigger the event of saving data, which creates a Thread in charge of running the saving phase
        /// </summary>
        /// <param name="playerIdx">Player requiring save</param>
        /// <returns>DrunkAsyncResult of the save phase</returns>
        public DrunkAsyncResult Save(PlayerIndex playerIdx)
        {
            DrunkAsyncResult asyncRes = new DrunkAsyncResult();
            Thread saveRunner = new Thread(() =>
            {
                // Saving is refused while the Guide is visible or in trial mode; both report
                // failure.
                if (Guide.IsVisible || Guide.IsTrialMode)
                {
                    asyncRes.Completed = true;
                    asyncRes.Result = false;
                    asyncRes.CompletedSynchronously = false;
                    return;
                }

                NetworkManagerResult saveRes;
                NetworkManagerResult StorageManagerRes;

                lock (Container)
                {
                    if (Container.ContainsKey(playerIdx))
                        StorageManagerRes = new NetworkManagerResult(true, NetworkManagerResult.NetworkManagerError.Success);
                    else
                        StorageManagerRes = DrunkLib.Store.StorageManager.ShowSelector(playerIdx, out storageContainerMap);
                
                    if (StorageManagerRes.Result)
                    {
                        saveRes = DrunkLib.Store.StorageManager.Save(playerIdx, storageContainerMap[playerIdx]);
                        // The container is dropped after each save, so the next save or load shows the
                        // selector again.
                        storageContainerMap.Remove(playerIdx);
                    }                
                    else
                    {
                        asyncRes.Completed = true;
                        asyncRes.Result = false;
                        asyncRes.CompletedSynchronously = false;
                        return;
                    }
                }

                // A null storage result counts as failure, the same as an explicit false.
                if (saveRes == null || saveRes.Result == false)
                {
                    asyncRes.Completed = true;
                    asyncRes.Result = false;
                    asyncRes.CompletedSynchronously = false;
                    return;
                }

                asyncRes.Completed = true;
                asyncRes.Result = true;
                asyncRes.CompletedSynchronously = false;
            });
            saveRunner.Start();
            return asyncRes;
        }

        /// <summary>
        /// Trigger the event of loading data, which creates a Thread in charge of running the loading phase
        /// </summary>
        /// <param name="playerIdx">Player requiring loading</param>
        /// <returns>DrunkAsyncResult of the loading phase</returns>
        public DrunkAsyncResult Load(PlayerIndex playerIdx)
        {
            DrunkAsyncResult asyncRes = new DrunkAsyncResult();

            Thread loadRunner = new Thread(() =>
            {
                if (Guide.IsVisible || Guide.IsTrialMode)
                {
                    asyncRes.Completed = true;
                    asyncRes.Result = false;
                    asyncRes.CompletedSynchronously = false;
                    return;
                }
                NetworkManagerResult loadRes;
                NetworkManagerResult StorageManagerRes;
                lock (Container)
                {
                    if (!Container.ContainsKey(playerIdx))
                        StorageManagerRes = DrunkLib.Store.StorageManager.ShowSelector(playerIdx, out storageContainerMap);
                    else
                        StorageManagerRes = new NetworkManagerResult(true, NetworkManagerResult.NetworkManagerError.Success);

                    if (StorageManagerRes.Result)
                    {
                        loadRes = DrunkLib.Store.StorageManager.Load(playerIdx, storageContainerMap[playerIdx]);
                        storageContainerMap.Remove(playerIdx);                    
                    }
                    else
                    {
                        asyncRes.Completed = true;
                        asyncRes.Result = false;
                        asyncRes.CompletedSynchronously = false;
                        return;
                    }
                }

                if (loadRes == null || loadRes.Result == false)
                {
                    asyncRes.Completed = true;
                    asyncRes.Result = false;
                    asyncRes.CompletedSynchronously = false;
                    return;
                }

                asyncRes.Completed = true;
                asyncRes.Result = true;
                asyncRes.CompletedSynchronously = false;
            });
            loadRunner.Start();
            return asyncRes;
        }
        #endregion

        #region Thread Method
        /// <summary>
        /// Thread in charge of update the network session and Xbox Live events
        /// </summary>
        private static void XBoxNetSessionThread()
        {
            while (sessionThreadRunning)
            {
                NetworkManager.UpdateSession();
            }
        }
        #endregion
    }
}
