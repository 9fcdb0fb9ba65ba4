/*
 * Provides the base for game states: a name-keyed map of 2D objects that the state loads, updates,
 * draws and wires to scripts. LoadContent, UnloadContent, RegisterEvents and UnregisterEvents are
 * guarded by IsLoaded and IsEventsRegistered, so repeat calls do nothing. UnloadContent empties
 * the map, so objects must be added again before the next load. Update and Draw pass each frame on
 * to objects whose enable flags are set. The switch hooks raise the pre- and post-switch events,
 * and typed getters throw ArgumentException on a missing key or a wrong type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DrunkLib.Util;
using DrunkLib;
using DrunkLib.Core;
using DrunkLib.Graphics2D;

namespace DrunkLib.GameStates
{
    public abstract class DrunkGameState
    {
        #region Properties
        public event EventHandler<EventArgs> OnPreSwitchEvent;
        public event EventHandler<EventArgs> OnPostSwitchEvent;
        public string StateName { get; set; }
        public string StateBgMusic { get; set; }
        /// <summary>
        /// Keys are object names, with a numeric suffix added for duplicates by AddGameObject.
        /// </summary>
        private Dictionary<string, Drunk2DGameObject> GameObjectMap;

        public GameStateType StateType { get; protected set; }
        public string StateMode { get; set; }

        public bool PauseOnGuideVisible { get; set; }
        public bool PauseOnOSDVisible { get; set; }
        public bool IsActive { get; set; }
        public bool HoldLoadingScreen { get; set; }
        public bool HasOSDMenu { get; set; }

        /// <summary>
        /// Subclasses may check this before calling base.LoadContent to run their first-time
        /// loading once.
        /// </summary>
        public bool IsLoaded { get; private set; }
        public bool IsEventsRegistered { get; private set; }
        public bool HasPreSwitchEvent { get; protected set; }
        public bool PreSwitchRequested { get; protected set; }
        public bool PreSwitchTerminated { get; set; }
        public bool HasPostSwitchEvent { get; protected set; }
        public bool PostSwitchEventEnabled { get; set; }
        public bool UnloadContentOnSwitch { get; set; }
        /// <summary>
        /// Free-form string settings per state, written through SetGameStateVar.
        /// </summary>
        public Dictionary<string, string> GameStateVars { get; private set; }
        #endregion

        #region Initializing methods
        /// <summary>
        /// Defaults: inactive, unloaded, no events registered, and paused by the guide and
        /// on-screen menu.
        /// </summary>
        protected DrunkGameState()
        {
            StateType = GameStateType.Other;
            StateMode = null;
            HasOSDMenu = false;
            PauseOnGuideVisible = true;
            PauseOnOSDVisible = true;
            IsActive = false;
            IsLoaded = false;
            IsEventsRegistered = false;
            UnloadContentOnSwitch = false;
            HoldLoadingScreen = false;
            GameObjectMap = new Dictionary<string, Drunk2DGameObject>();
            GameStateVars = new Dictionary<string, string>();
            HasPreSwitchEvent = false;
            PreSwitchTerminated = false;
            PreSwitchRequested = false;
            HasPostSwitchEvent = false;
            PostSwitchEventEnabled = false;
            OnPostSwitchEvent = null;
            OnPreSwitchEvent = null;
        }
        #endregion

        #region Content Management
        /// <summary>
        /// Only objects not already loaded are loaded, so a shared object is not loaded twice.
        /// IsLoaded is set even if the map is empty.
        /// </summary>
        public virtual void LoadContent(ref ContentManager content)
        {
            if (IsLoaded)
            {
                DrunkGame.Instance.LoggerClient.Log("State: " + StateName + " already Loaded...");
            }
            else
            {
                DrunkGame.Instance.LoggerClient.Log("State: " + StateName + " is Beign Loaded...");
                foreach (KeyValuePair<string, Drunk2DGameObject> gameObject in GameObjectMap)
                {
                    if (!gameObject.Value.IsLoaded)
                    {
                        gameObject.Value.LoadContent(ref content);
                    }
                }
                IsLoaded = true;
            }
        }

        /// <summary>
        /// The map is cleared after unloading, so GetBackgroundSprite and the other getters throw
        /// until objects are added again.
        /// </summary>
        public virtual void UnloadContent()
        {
            if (!IsLoaded)
                return;
            foreach (KeyValuePair<string, Drunk2DGameObject> gameObject in GameObjectMap)
            {
                if (gameObject.Value.IsLoaded)
                {
                    gameObject.Value.UnloadContent();
                }
            }
            GameObjectMap.Clear();
            IsLoaded = false;
        }
        #endregion

        #region Events Management
        /// <summary>
        /// Only Animation2D objects take part. Each script in an animation's ScriptList is
        /// registered by its EventName and Action with DrunkScriptList.Instance.
        /// </summary>
        public virtual void RegisterEvents()
        {
            if (IsEventsRegistered)
                return;
            foreach (KeyValuePair<string, Drunk2DGameObject> gameObject in GameObjectMap)
            {
                Animation2D animation = gameObject.Value as Animation2D;

                if (animation != null)
                {
                    foreach (Script script in animation.ScriptList)
                    {
                        DrunkGame.Instance.RegisterEvent(animation, DrunkScriptList.Instance, script.EventName, script.Action);
                    }
                }
            }
            IsEventsRegistered = true;
        }

        /// <summary>
        /// This undoes RegisterEvents over the objects now in the map, so it should run before
        /// objects are removed or the map is cleared.
        /// </summary>
        public virtual void UnregisterEvents()
        {
            if (!IsEventsRegistered)
                return;
            foreach (KeyValuePair<string, Drunk2DGameObject> gameObject in GameObjectMap)
            {
                Animation2D animation = gameObject.Value as Animation2D;

                if (animation != null)
                {
                    foreach (Script script in animation.ScriptList)
                    {
                        DrunkGame.Instance.UnregisterEvent(animation, DrunkScriptList.Instance, script.EventName, script.Action);
                    }
                }
            }
            IsEventsRegistered = false;
        }
        #endregion

        #region Core Methods
        /// <summary>
        /// Objects with IsUpdateEnabled false stay in the map but are frozen.
        /// </summary>
        public virtual void Update(ref GameTime gameTime)
        {
            foreach (KeyValuePair<string, Drunk2DGameObject> gameObject in GameObjectMap)
            {
                if (gameObject.Value.IsUpdateEnabled)
                    gameObject.Value.Update(ref gameTime);
            }
        }

        public virtual void Draw(ref GameTime gameTime)
        {
            foreach (KeyValuePair<string, Drunk2DGameObject> gameObject in GameObjectMap)
            {
                if (gameObject.Value.IsDrawEnabled)
                    gameObject.Value.Draw(ref gameTime);
            }
        }
        #endregion

        #region Game Methods

        public virtual void ResetGameState()
        { }

        /// <summary>
        /// Subscribers are called with null event args. PreSwitchRequested is set afterwards even
        /// when no handler is attached.
        /// </summary>
        public virtual void PreSwitchState()
        {
            if (OnPreSwitchEvent != null)
            {
                OnPreSwitchEvent(this, null);
            }
            PreSwitchRequested = true;
        }

        public virtual void PostSwitchState()
        {
           if (OnPostSwitchEvent != null)
            {
                OnPostSwitchEvent(this, null);
            }
        }

        /// <summary>
        /// Replaces the value under an existing key or adds a new entry, so it never throws on a
        /// duplicate key.
        /// </summary>
        public void SetGameStateVar(string key, string var)
        {
            if (GameStateVars.ContainsKey(key))
            {
                GameStateVars[key] = var;
            }
            else
            {
                GameStateVars.Add(key, var);
            }
        }

        /// <summary>
        /// For a duplicate name, SkipIfExists true drops the object. Otherwise the first free
        /// suffix is used: with "Crowd" and "Crowd_0" taken, the key is "Crowd_1".
        /// </summary>
        public void AddGameObject(Drunk2DGameObject gameObject, bool SkipIfExists)
        {
            DrunkGame.Instance.LoggerClient.Log("State: " + StateName + " - Adding GameObject: " + gameObject.Name +  "...");
            string key = gameObject.Name;

            if (GameObjectMap.ContainsKey(key))
            {
                if (SkipIfExists)
                {
                    return;
                }

                ushort i = 0;
                for (; GameObjectMap.ContainsKey(key + "_" + i.ToString()) ; i++);
                key = key + "_" + i.ToString();
            }

            GameObjectMap.Add(key, gameObject);
        }

        public void AddGameObjectList(List<Drunk2DGameObject> gameObjectList, bool SkipIfExists)
        {
            DrunkGame.Instance.LoggerClient.Log("State: " + StateName + " - Adding GameObjects...");
            foreach (Drunk2DGameObject gameObject in gameObjectList)
            {
                AddGameObject(gameObject, SkipIfExists);
            }
        }

        public void AddGameObjectList(List<Animation2D> animList, bool SkipIfExists)
        {
            DrunkGame.Instance.LoggerClient.Log("State: " + StateName + " - Adding Animations...");
            foreach (Animation2D anim in animList)
            {
                AddGameObject(anim, SkipIfExists);
            }
        }

        /// <summary>
        /// This removes the object under whichever key it is stored, suffixed or not.
        /// </summary>
        public void RemoveGameObject(Drunk2DGameObject gameObject)
        {
            // With no match, FirstOrDefault yields a default pair whose Key is null, so the
            // object's Name is tried. If Name is also absent, the string overload throws.
            RemoveGameObject(GameObjectMap.FirstOrDefault(pair => pair.Value == gameObject).Key ?? gameObject.Name);
        }

        public void RemoveGameObject(string key)
        {
            if (!GameObjectMap.ContainsKey(key))
                throw new ArgumentException("ITEMNOTFOUND-GameObject " + key + " not found!");
            GameObjectMap.Remove(key);
        }

        /// <summary>
        /// Each getter fails in two distinct ways: ArgumentException if the key is missing, and a
        /// second ArgumentException if the object is not of the requested type.
        /// </summary>
        public Animation2D GetAnimation2D(string animName)
        {
            if (!GameObjectMap.ContainsKey(animName))
                throw new ArgumentException("ITEMNOTFOUND-Animation " + animName + " not found!");
            Animation2D animation = GameObjectMap[animName] as Animation2D;
            if (animation != null)
            {
                return animation;
            }
            else
            {
                throw new ArgumentException("ITEMNOTFOUND-GameObject " + animName + " is not an Animation2D!");
            }
        }

        public BackgroundSprite GetBackgroundSprite(string spriteName)
        {
            if (!GameObjectMap.ContainsKey(spriteName))
                throw new ArgumentException("ITEMNOTFOUND-Sprite " + spriteName + " not found!");
            BackgroundSprite sprite = GameObjectMap[spriteName] as BackgroundSprite;
            if (sprite != null)
            {
                return sprite;
            }
            else
            {
                throw new ArgumentException("ITEMNOTFOUND-GameObject " + spriteName + " is not a BackgroundSprite!");
            }
        }

        public Character2D GetCharacter2D(string characterName)
        {
            if (!GameObjectMap.ContainsKey(characterName))
                throw new ArgumentException("ITEMNOTFOUND-Character " + characterName + " not found!");
            Character2D character = GameObjectMap[characterName] as Character2D;
            if (character != null)
            {
                return character;
            }
            else
            {
                throw new ArgumentException("ITEMNOTFOUND-GameObject " + characterName + " is not an Character2D!");
            }
        }

        public bool ContainsObject(string objName)
        {
            return (GameObjectMap.ContainsKey(objName));
        }

        public void RemoveAllCharacters()
        {
            // Keys are gathered first because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            List<string> removeList = new List<string>();
            foreach (KeyValuePair<string, Drunk2DGameObject> gameObject in GameObjectMap)
            {
                Character2D character = gameObject.Value as Character2D;
                if (character != null)
                {
                    removeList.Add(gameObject.Key);
                }
            }

            foreach (string key in removeList)
            {
                RemoveGameObject(key);
            }
        }

        public void RemoveAllGamePlayers()
        {
            List<string> removeList = new List<string>();
            foreach (KeyValuePair<string, Drunk2DGameObject> gameObject in GameObjectMap)
            {
                // The as test also matches subclasses of DrunkGamePlayer, so they are removed too.
                DrunkGamePlayer character = gameObject.Value as DrunkGamePlayer;
                if (character != null)
                {
                    removeList.Add(gameObject.Key);
                }
            }

            foreach (string key in removeList)
            {
                RemoveGameObject(key);
            }
        }

        #endregion
    }
}
