using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

using DrunkLib.Graphics2D;
using DrunkLib.Menu;
using DrunkLib.Input;
using DrunkLib.Util;
using DrunkLib.GameStates;
using DrunkLib.Network;
using Menu;

namespace DrunkLib.Core
{
    /// <summary>
    /// Useful scripts that can be attached with any event.
    /// Particulary useful for events related to: GameStates, Menus, Gameplay etc
    /// Can be used as a model for creating other scripts
    /// </summary>
    public class DrunkScriptList
    {
        #region Singleton Pattern

        private static DrunkScriptList instance = null;

        /// <summary>
        /// Private ctor
        /// </summary>
        private DrunkScriptList()
        {
        }
        
        /// <summary>
        /// Singleton static pattern impl.
        /// </summary>
        public static DrunkScriptList Instance
        {
            // Lazily created on first access, with no locking, so first use is expected from the
            // single game thread.
            get
            {
                if (instance == null)
                    instance = new DrunkScriptList();
                
                return instance;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the AdditionalActionParams associated with an Action
        /// in the scripts List of objects like ButtonEntry, CharacterSelectorEntry etc.
        /// If you want more than one argument you could specify them diveded by a '|' symbol
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private List<String> GetScriptArguments(Object sender, String actionToFind)
        {
            //Sanity check
            MenuEntry butt = sender as MenuEntry;
            // Each cast is null for other types, so exactly one of the three is set when the check
            // passes.
            Animation2D anim = sender as Animation2D;
            MenuScreen menu = sender as MenuScreen;

            if (butt == null && anim == null && menu == null)
                throw new ArgumentException("Sender can only be type of MenuEntry, Animation2D, MenuScreen at this moment!");

            List<Script> scriptList;

            if (butt != null)
                scriptList = butt.ScriptList;
            else if (anim != null)
                scriptList = anim.ScriptList;
            else
                scriptList = menu.ScriptList;


            List<String> argList = null;

            foreach (Script s in scriptList)
            {
                // Only the first script with this action supplies arguments. If none matches, the
                // result is null and callers that index it throw.
                if (s.Action == actionToFind)
                {
                    argList = ParseScriptArguments(s.AdditionalActionParams);
                    break;
                }
            }

            return argList;
        }

        /// <summary>
        /// Parses an args chain into a list of arguments.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private List<String> ParseScriptArguments(String p)
        {
            List<String> argList = new List<string>();

            String allArguments = p;

            int arglength;

            // Arguments are split on SEP_SYM, and the text before the first separator is always
            // element 0.
            int argSymPos = p.IndexOf(SysStrConstants.SEP_SYM);

            if (argSymPos != -1)
            {
                argList.Add(allArguments.Substring(0, argSymPos));

                arglength = allArguments.Length - argList[0].Length - 1;

                var argsRemaining = allArguments.Substring(argSymPos + 1, arglength);

                if (!argsRemaining.Contains(SysStrConstants.SEP_SYM))
                    argList.Add(argsRemaining);
                else
                {
                    while (argsRemaining.Contains(SysStrConstants.SEP_SYM))
                    {
                        argList.Add(argsRemaining.Substring(0, argsRemaining.IndexOf(SysStrConstants.SEP_SYM)));

                        argsRemaining = argsRemaining.Substring(argsRemaining.IndexOf(SysStrConstants.SEP_SYM) + 1);

                        if (!argsRemaining.Contains(SysStrConstants.SEP_SYM))
                            argList.Add(argsRemaining);
                    }
                }
            }
            else
                argList.Add(allArguments);


            return argList;
        }
        #endregion

        #region Script Prefabs
        /// <summary>
        /// This method performs a change of the current active MenuScreen through the MenuScreenManager.
        /// Pressing the A button while triggering this forces transitioning without checking for preconditions,
        /// because maybe they aren't met yet.
        /// This method could be attached to any MenuEntry, but only to those not belonging to character selection screens and are preferably
        /// needed when performing a switch between on MenuScreen and another.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ChangeMenu(Object sender, ButtonEventArgs e)
        {
            MenuEntry m = sender as MenuEntry;

            if (m == null)
                return;
 
            List<string> argList = GetScriptArguments(sender, ScriptActions.CHGMENU);

            bool bForceTransition = false;

            // Holding A among the pressed buttons forces the transition and skips the target
            // screen's preconditions.
            foreach (Buttons b in e.ButtonsList)
            {
                if (b == Buttons.A)
                {
                    bForceTransition = true;
                    break;
                }
            }
            
            // A missing first argument throws here instead of switching to an unknown screen.
            if(!string.IsNullOrEmpty(argList[0]))
                m.ParentMenuScreen.ScreenManager.Menu.ChangeActiveMenuScreen(argList[0], bForceTransition);
            else
                throw new ArgumentException("ChangeMenu Script is missing first parameter. I need an existing MenuItemID! ");
        }

        /// <summary>
        /// This method toggles the Visibility of all MenuEntries that belong to the
        /// Group. Can be used to make groups of objects dissapear when some conditions are met.
        /// This is then triggered by a MenuEntry that could send this retcall.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ChangeVisibilityToEntriesGroup(Object sender, EventArgs e)
        {
            MenuEntry m = sender as MenuEntry;

            if (m == null)
                return;
            
            List<string> argList = GetScriptArguments(sender, ScriptActions.TOGGLEGROUPS);
            
            foreach (MenuEntry me in m.ParentMenuScreen.MenuEntries)
            {
                // Two groups are read, so the script needs at least two arguments or the index
                // throws.
                if (me.Group == argList[0] || me.Group == argList[1])
                    me.Visible = !me.Visible;
            }
        }

        /// <summary>
        /// Updates all character selection entries in the same character selection screen that received an update
        /// from at least one character selection element.
        /// MUST: don't allow unselection when network mode is enabled and current character selection element 
        /// corresponds to sender network index.
        /// NOTE: in netmode Index and PlayerIndex are synonims
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UpdateCharacterSelection(Object sender, ButtonEventArgs e)
        {
            MenuScreen charSelMenu = sender as MenuScreen;

            if (charSelMenu == null)
                return;

            foreach (MenuEntry me in charSelMenu.MenuEntries)
            {
                CharacterSelectorEntry cse = me as CharacterSelectorEntry;

                if (cse != null)
                {
                    ContentManager content = DrunkGame.Instance.Content;
                    int index;

                    // With multiple selections, each pad has its own highlighted entry, so the
                    // selector's pad picks which character is shown.
                    if (charSelMenu.AllowMultipleSelections)
                        index = charSelMenu.EntrySelectedByPlayerIndex[cse.PlayerIndex];
                    else
                        index = charSelMenu.SelectedEntry;


                    if (e != null)
                    {
                        if (cse.PlayerIndex != e.PlayerIndex)
                            continue;

                        if (NetworkManager.NetSession != null && cse.PlayerIndex == PlayerIndex.One)
                        {
                            // "SSL1" tells the other side that player one dropped its choice, and
                            // ReceiveLeaveReadySelection clears the remote selection. Dropping
                            // IsReady keeps IsEveryoneReady false until the player selects again.
                            NetworkManager.Send("SSL1", "0");
                            NetworkManager.NetSession.LocalGamers[0].IsReady = false;
                        }

                        //Update Character info and Properties
                        cse.CharacterName = charSelMenu.MenuEntries[index].Name;
                        cse.Selected = false;
                        cse.LoadContent(ref content);
                        cse.UpdateLinkedObject(ContentEnums.STARTMENU);
                        // With event arguments, only the selector of the pad that sent the input
                        // is updated, and the loop stops after it.
                        break;
                    }
                    else
                    {
                        cse.CharacterName = charSelMenu.MenuEntries[index].Name;
                        cse.Selected = false;
                        cse.LoadContent(ref content);
                        cse.UpdateLinkedObject(ContentEnums.STARTMENU);

                        //fake transparent background
                        BackgroundSprite bkSprite = cse.ParentMenuScreen.AdditionalMenuScreenElements['o' + ContentEnums.STARTMENU] as BackgroundSprite;
                        bkSprite.AssetName = string.Empty;
                        bkSprite.ClearBackground();

                        if (cse.ParentMenuScreen.AdditionalMenuScreenElements.ContainsKey('c' + ContentEnums.STARTMENU + "CharSel2Sprite"))
                        {
                            bkSprite = cse.ParentMenuScreen.AdditionalMenuScreenElements['c' + ContentEnums.STARTMENU + "CharSel2Sprite"] as BackgroundSprite;
                            bkSprite.AssetName = string.Empty;
                            bkSprite.ClearBackground();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method adds to the possible pad controlling list of inputs the player index,
        /// identifier for the controlling pad involved. You can consider this a shortcut
        /// to enable input for a player without special networking use.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EnableControllingPlayer(Object sender, ButtonEventArgs e)
        {
            MenuScreen mScreen = sender as MenuScreen;

            if (mScreen == null)
                return;

            List<string> argList = GetScriptArguments(sender, ScriptActions.ENABLEINPUTINDEX);

            // Enum.Parse throws on a name that is not a PlayerIndex value, such as a misspelling.
            PlayerIndex index = (PlayerIndex)Enum.Parse(typeof(PlayerIndex), argList[0]);

             // Adding the same pad twice leaves a duplicate in the list, and Remove takes out only
             // one copy.
             mScreen.ParentMenu.ControllingPlayerList.Add(index);
        }

        /// <summary>
        /// Enables controlling player on all MenuScreens
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EnableAllControllingPlayers(Object sender, EventArgs e)
        {
            MenuScreen mScreen = sender as MenuScreen;

            if (mScreen == null)
                return;
            
            // Clearing first keeps each pad in the list exactly once.
            mScreen.ParentMenu.ControllingPlayerList.Clear();
            mScreen.ParentMenu.ControllingPlayerList.Add(PlayerIndex.One);
            mScreen.ParentMenu.ControllingPlayerList.Add(PlayerIndex.Two);
            mScreen.ParentMenu.ControllingPlayerList.Add(PlayerIndex.Three);
            mScreen.ParentMenu.ControllingPlayerList.Add(PlayerIndex.Four);
        }


        /// <summary>
        /// Enables controlling player bearing network index on all MenuScreens
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EnableControllingPlayerFromNetworkManager(Object sender, EventArgs e)
        {
            MenuScreen mScreen = sender as MenuScreen;

            if (mScreen == null)
                return;

            mScreen.ParentMenu.ControllingPlayerList.Clear();
            // Only the local network pad may drive the menus.
            mScreen.ParentMenu.ControllingPlayerList.Add(NetworkManager.PlayerIndex);
        }

        /// <summary>
        /// Disables controlling player on all MenuScreens
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DisableAllControllingPlayers(Object sender, EventArgs e)
        {
            MenuScreen mScreen = sender as MenuScreen;

            if (mScreen == null)
                return;

            mScreen.ParentMenu.ControllingPlayerList.Clear();
        }

        /// <summary>
        /// This method removes from the enabled controlling players possible input the player
        /// involved with the argument identifer paramater.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DisableControllingPlayer(Object sender, ButtonEventArgs e)
        {
            MenuScreen mScreen = sender as MenuScreen;

            if (mScreen == null)
                return;

            List<string> argList = GetScriptArguments(sender, ScriptActions.DISABLEINPUTINDEX);

            PlayerIndex index = (PlayerIndex)Enum.Parse(typeof(PlayerIndex), argList[0]);

            mScreen.ParentMenu.ControllingPlayerList.Remove(index);
        }

        /// <summary>
        /// This method removes from the enabled controlling players possible input
        /// exception being the one involved on this call.
        /// This could be only be used when clicking a "master selector" element.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DisableControllingPlayersExceptClicking(Object sender, ButtonEventArgs e)
        {
            ButtonEntry buttonEntry = sender as ButtonEntry;

            if (buttonEntry == null)
                return;
 
            //Change player index of the only remaining left character selection entry 
            //if just one character selection element is present i.e. mode EndlessDuo and SinglePlayer etc.
            buttonEntry.ParentMenuScreen.ParentMenu.ControllingPlayerList.Clear();

            buttonEntry.ParentMenuScreen.ParentMenu.ControllingPlayerList.Add(e.PlayerIndex);


            //Update char sel entry controllerindex info having taken e.PLayerIndex
            foreach (MenuScreen charsel in buttonEntry.ParentMenuScreen.ParentMenu.ScreenList)
            {
                if (charsel.Type == MenuType.CharacterSelectionScreen)
                {
                    CharacterSelectorEntry masterCharSelMenu = null;
                    //i.e. this menuScreen if made of singleplayer or endlessduo etc.
                    //therefore old playerinfo must be updated to existing one
                    int count = 0;
                    
                    foreach (MenuEntry charSelEntry in charsel.MenuEntries)
                    {
                        CharacterSelectorEntry cse = charSelEntry as CharacterSelectorEntry;

                        if (cse != null)
                        {
                            if (masterCharSelMenu == null)
                            {
                                masterCharSelMenu = cse;
                                count++;
                            }
                            else
                                count++;
                        }
                    }

                    if (count == 1 || 
                        charsel.MenuTitle == ContentEnums.SINGLEPLAYER || 
                        charsel.MenuTitle == ContentEnums.ENDLESSDUO ||
                        charsel.MenuTitle == ContentEnums.TEAMPLAY ||
                        charsel.MenuTitle == ContentEnums.COMPETITIONPLAY)
                        masterCharSelMenu.PlayerIndex = e.PlayerIndex; 

                }
            }
        }
        /// <summary>
        /// Clears menu entries of the specific MenuScreen where the event occurred.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ClearMenuEntries(Object sender, EventArgs e)
        {
            MenuScreen m = sender as MenuScreen;
            
            if (m == null)
                return;

            m.ClearEntriesList();
        }


        /// <summary>
        /// This method checks which pad involved with character slection is connected or not.
        /// Toggling visibility and availability with corresponding MenuEntryID on the active menu screen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CheckForConnectedPad(Object sender, EventArgs e)
        {
            //[0] base name of background sprite
            //[1] transparent background sprite asset name
            List<string> argList = GetScriptArguments(sender, ScriptActions.CHKFORCONNECTEDPADS);

            string baseBackgroundSpriteName = argList[0];

            string transpBackgroundAssetName = argList[1];

            MenuScreen m = sender as MenuScreen;

            if (m == null)
                return;

            // Arguments from index 2 onward are pad names. The first pad uses the "CharSel1Sprite"
            // background and every later pad uses "CharSel2Sprite".
            for (ushort i = 2; i < argList.Count; i++)
            {
                PlayerIndex idx = (PlayerIndex)Enum.Parse(typeof(PlayerIndex), argList[i]);

                string actualBackgroundSpriteName = baseBackgroundSpriteName;

                if (i == 2)
                    actualBackgroundSpriteName += "CharSel1Sprite";
                else
                    actualBackgroundSpriteName += "CharSel2Sprite";

                // The indexer throws if the sprite key is missing. Only a non-sprite value gives
                // null here.
                BackgroundSprite bkSprite = m.AdditionalMenuScreenElements[actualBackgroundSpriteName] as BackgroundSprite;

                if (bkSprite != null)
                {
                    // A connected pad hides its placeholder unless that placeholder is currently
                    // showing the transparent image.
                    if (GamePad.GetState(idx).IsConnected)
                    {
                        if (bkSprite.AssetName != ContentEnums.TRANSPBKIMG)
                            bkSprite.IsDrawEnabled = false;
                    }
                    else
                    {
                        //Shows transparent sprite background AND modfies character selection boll state
                        ContentManager content = DrunkGame.Instance.Content;

                        bkSprite.AssetName = transpBackgroundAssetName;

                        bkSprite.LoadContent(ref content);

                        if (!bkSprite.IsDrawEnabled)
                            bkSprite.IsDrawEnabled = true;


                        foreach (MenuEntry me in m.MenuEntries)
                        {
                            CharacterSelectorEntry cse = me as CharacterSelectorEntry;

                            if (cse != null)
                            {
                                // When a pad is disconnected, its selection is dropped so that a
                                // missing player cannot count as ready.
                                if (cse.PlayerIndex == idx && cse.Selectable)
                                    cse.Selected = false;
                            }
                        }
                    }
                }
            }
        }

        public void CheckForConnectedPadFromNetIndex(Object sender, EventArgs e)
        {
            List<string> argList = GetScriptArguments(sender, ScriptActions.CPADFROMNETIDX);

            string baseBackgroundSpriteName = argList[0];

            string transpBackgroundAssetName = argList[1];

            MenuScreen m = sender as MenuScreen;

            if (m == null)
                return;

            PlayerIndex netIdx = NetworkManager.PlayerIndex;

            string actualBackgroundSpriteName = baseBackgroundSpriteName;

            // In network mode, only the local pad is checked, and it always uses the first
            // selector background.
            actualBackgroundSpriteName += "CharSel1Sprite";

            BackgroundSprite bkSprite = m.AdditionalMenuScreenElements[actualBackgroundSpriteName] as BackgroundSprite;

            if (bkSprite == null)
                return;

            if (GamePad.GetState(netIdx).IsConnected)
            {
                if (bkSprite.AssetName != ContentEnums.TRANSPBKIMG)
                    bkSprite.IsDrawEnabled = false;
            }
            else
            {
                //Shows transparent sprite background AND modfies character selection boll state
                ContentManager content = DrunkGame.Instance.Content;

                bkSprite.AssetName = transpBackgroundAssetName;

                bkSprite.LoadContent(ref content);

                if (!bkSprite.IsDrawEnabled)
                    bkSprite.IsDrawEnabled = true;


                foreach (MenuEntry me in m.MenuEntries)
                {
                    CharacterSelectorEntry cse = me as CharacterSelectorEntry;

                    if (cse != null)
                    {
                        if (cse.PlayerIndex == netIdx && cse.Selectable)
                            cse.Selected = false;
                    }
                }
            }
        }
        #endregion

        #region Save/Load Game Scripts
        #region Singleplayer Script List
        /// <summary>
        /// Save game
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Save(Object sender, ButtonEventArgs e)
        {
            DrunkGame.Instance.Save(e.PlayerIndex);
        }

        /// <summary>
        /// Load game
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Load(Object sender, ButtonEventArgs e)
        {
            DrunkGame.Instance.Load(e.PlayerIndex);
        }
        #endregion

        #region Networking Script List
        public void HostGame(Object sender, ButtonEventArgs e)
        {
            ButtonEntry entry = sender as ButtonEntry;
            
            if (entry == null)
                return;

            List<string> argList = GetScriptArguments(sender, ScriptActions.HOSTNETSESSION);

            string networkSessionTypeStr = argList[0];
            string gameModeStr = argList[1];

            if (string.IsNullOrEmpty(networkSessionTypeStr))
                return;

            if(!NetworkManager.CreateSession(
                       e.PlayerIndex, 
                       (NetworkSessionType)Enum.Parse(typeof(NetworkSessionType), networkSessionTypeStr),
                       (int)Enum.Parse(typeof(GameMode), gameModeStr)))
            {
                // If creation could not start, the pad keeps control and no handler is subscribed.
                return;
            }

            // The handler is subscribed only after CreateSession succeeds. The same handler is
            // added again on every successful host call.
            NetworkManager.OnCreateCompleted += HandleOnCreateCompleted;


            //Remove controlling player index to lock all keys
            entry.ParentMenuScreen.ParentMenu.ControllingPlayerList.Remove(e.PlayerIndex);
        }

        private void HandleOnCreateCompleted(Object sender, EventArgs e)
        {
            MenuGameState gsMenu = DrunkGame.Instance.DrunkGameStateManager.GetState(ContentEnums.STARTMENU) as MenuGameState;

            if (gsMenu == null)
                return;

            //Change Menu, depending upon SessionType
            string menuScreen;

            
            // Session property 0 tells the two character selection flows apart: 0 leads to the
            // system-link screen and any other value leads to the online one.
            if (NetworkManager.NetSession.SessionProperties[0] == 0)
                menuScreen = ContentEnums.SYSLINKCHARSEL;
            else
                menuScreen = ContentEnums.ONLINECHARSEL;

            //change active menu screen without forcing preconditions
            gsMenu.MenuScreenManager.Menu.ChangeActiveMenuScreen(menuScreen, true);

            //Add controller player index to let user drive its character selection 
            gsMenu.MenuScreenManager.Menu.ControllingPlayerList.Add(NetworkManager.PlayerIndex);
        }

        private void JoinedNetworkSessionHandler(Object sender, EventArgs e)
        {
            MenuGameState gsMenu = DrunkGame.Instance.DrunkGameStateManager.GetState(ContentEnums.STARTMENU) as MenuGameState ;

            if (gsMenu == null)
                return;

            // The local network pad gets control back so it can pick a session from the list.
            gsMenu.MenuScreenManager.Menu.ControllingPlayerList.Add(NetworkManager.PlayerIndex);
       

            MenuScreen m = gsMenu.MenuScreenManager.Menu.GetActiveScreen();

            if (m == null)
                return;

            //Change Menu, depending upon SessionType
            m.ClearEntriesList();

            ContentManager content = DrunkGame.Instance.Content;

            int count = 0;

            //Generate options and search elements remove ex. search member elements
            foreach (KeyValuePair<string, AvailableNetworkSession> pairSession in NetworkManager.AvailableNetSessions)
            {
                Script clickSfxScript = new Script();

                clickSfxScript.EventName = ScriptEvents.CLICK;
                clickSfxScript.Action = ScriptActions.PLAYSFX;
                clickSfxScript.AdditionalActionParams = "1_clickoght";

                Script joinNetScript = new Script();

                joinNetScript.EventName = ScriptEvents.CLICK;
                joinNetScript.Action = ScriptActions.JOINNETSESSION;
                // The session key is the join argument, and JoinNetworkSession later reads it back
                // as the session name.
                joinNetScript.AdditionalActionParams = pairSession.Key;

                ButtonEntry netSessionEntry = new ButtonEntry(ContentEnums.NETSESSIONENTRYITEM + pairSession.Key);
                netSessionEntry.ParentMenuScreen = m;
                // Entries flagged this way are dropped on the next screen refresh, so a new search
                // does not stack old results.
                netSessionEntry.OnRefreshScreenRemoveMe = true;
    
                netSessionEntry.ScriptList.Add(clickSfxScript);
                netSessionEntry.ScriptList.Add(joinNetScript);

                m.MenuEntries.Add(netSessionEntry);
                netSessionEntry.LoadContent(ref content);
                netSessionEntry.RegisterEvents();

                // The check runs after the entry is added, so at most six session entries are
                // listed. Any further sessions are left off.
                if (count >= 5)
                    break;

                count++;
            }

            //No sessions msg element
            if (NetworkManager.AvailableNetSessions.Count == 0)
            {
                LabelEntry label = new LabelEntry();

                label.Text = "No Network Session Found.";
                label.OnRefreshScreenRemoveMe = true;
                label.ParentMenuScreen = m;

                m.MenuEntries.Add(label);
                label.LoadContent(ref content);
            }

            // Releases the lock set in RefreshAvailableNetSessionList.
            m.ParentMenu.LockToCurrentScreen = false;
        }

        /// <summary>
        /// Stops network session in both playerone and player two side.
        /// Attached to returning from character selection screens to join online or syslink menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EndNetworkSession(Object sender, EventArgs e)
        {
            NetworkManager.KillSession();
        }

        /// <summary>
        /// Makes impossible going up and down by disallowing change of menu when the msg is visile on screen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RefreshAvailableNetSessionList(Object sender, ButtonEventArgs e)
        {
            MenuEntry m = sender as MenuEntry;

            if (m == null)
                return;

            // Old entries are cleared before the early returns below, so a failed search leaves
            // the screen empty.
            m.ParentMenuScreen.ClearEntriesList();

            List<string> argList = GetScriptArguments(sender, ScriptActions.FINDNETWORKSESSION);

            string networkSessionTypeStr = argList[0];
            string gameModeStr = argList[1];


            if (string.IsNullOrEmpty(networkSessionTypeStr))
                return;

            if(!NetworkManager.ListSessions(
                e.PlayerIndex, 
                (NetworkSessionType)Enum.Parse(typeof(NetworkSessionType), 
                networkSessionTypeStr),
                (int)Enum.Parse(typeof(GameMode), gameModeStr)))
            {
             return;
            }

            // The session list is built only once the search finishes. Until then the screen is
            // locked and the pad is removed at the end of this method.
            NetworkManager.OnFindCompleted += JoinedNetworkSessionHandler;

            ContentManager content = DrunkGame.Instance.Content;

            LabelEntry backLabel = new LabelEntry();
            backLabel.Text = "Searching please wait...";
            backLabel.OnRefreshScreenRemoveMe = true;
            backLabel.ParentMenuScreen = m.ParentMenuScreen;

            m.ParentMenuScreen.MenuEntries.Add(backLabel);
            backLabel.LoadContent(ref content);

            // The lock keeps the player from leaving the screen while the search runs.
            // JoinedNetworkSessionHandler releases it.
            m.ParentMenuScreen.ParentMenu.LockToCurrentScreen = true;

            m.ParentMenuScreen.ParentMenu.ControllingPlayerList.Remove(e.PlayerIndex);
        }

        /// <summary>
        /// called with net selection screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void JoinNetworkSession(Object sender, ButtonEventArgs e)
        {
            ButtonEntry m = sender as ButtonEntry;

            if (m == null)
                return;

            //Remove labels
            m.ParentMenuScreen.SelectedEntry -= 1;
            m.ParentMenuScreen.ClearEntriesList();

            m.ParentMenuScreen.ParentMenu.ControllingPlayerList.Remove(e.PlayerIndex);

            ContentManager content = DrunkGame.Instance.Content;

            LabelEntry backLabel = new LabelEntry();
            backLabel.Text = "Joining please wait...";
            backLabel.OnRefreshScreenRemoveMe = true;
            backLabel.ParentMenuScreen = m.ParentMenuScreen;

            m.ParentMenuScreen.MenuEntries.Add(backLabel);
            backLabel.LoadContent(ref content);


            List<string> argList = GetScriptArguments(sender, ScriptActions.JOINNETSESSION);

            string sessionName = argList[0];

            // The pad was removed above, so the menu stays without input while the join completes.
            NetworkManager.JoinSession(sessionName, e.PlayerIndex);

        }

        public void OnGamerJoinedEvent(Object sender, GamerJoinedEventArgs e)
        {
            MenuGameState gsMenu = DrunkGame.Instance.DrunkGameStateManager.GetState(ContentEnums.STARTMENU) as MenuGameState;

            if (gsMenu == null)
                return;


            // Only a joining client moves to the join menu here. The host already changed screens
            // when creation completed.
            if (e.Gamer.IsHost)
                return;

            gsMenu.MenuScreenManager.Menu.ControllingPlayerList.Add(NetworkManager.PlayerIndex);

            string menuScreen = "JOINMENUTO";

            // Same rule as in HandleOnCreateCompleted: property 0 equal to 0 picks the system-link
            // selection screen. The session type then appends a suffix, giving an ID such as
            // "JOINMENUTOSYSLINKCHARSEL_RANKED".
            if (e.Gamer.Session.SessionProperties[0] == 0)
                menuScreen += "SYSLINKCHARSEL";
            else
                menuScreen += "ONLINECHARSEL";

            if (e.Gamer.Session.SessionType == NetworkSessionType.SystemLink)
                menuScreen += "_RANKED";

            if (e.Gamer.Session.SessionType == NetworkSessionType.PlayerMatch)
                menuScreen += "_PLAYERMATCH";

            //Change starting playermenu
            gsMenu.MenuScreenManager.Menu.ChangeActiveMenuScreen(menuScreen, false);
        }

        public void OnGamerLeftEvent(Object sender, GamerLeftEventArgs e)
        {
            //Msg box
            DrunkHelper.MsgBox(e.Gamer.Gamertag + " has left the network session!", NetworkManager.PlayerIndex);
            DrunkGameState act = DrunkGame.Instance.DrunkGameStateManager.GetActiveState();

            //Go back to start menu
            if(act.StateName != ContentEnums.STARTMENU)
            {
                //forcibly performs transition
                string nextStateName = ContentEnums.STARTMENU;
                string stateParams = string.Empty;
                DrunkGame.Instance.DrunkGameStateManager.SwitchState(ref nextStateName, ref stateParams);

                return;
            }

            MenuGameState gsMenu = act as MenuGameState;

            if (gsMenu == null)
                return;

            // Inside the start menu, the player steps back one screen from the session screen.
            if (gsMenu.MenuScreenManager.Menu.GetActiveScreen() != null)
                gsMenu.MenuScreenManager.Menu.GetActiveScreen().GoPreviousMenuScreen();
        }

        public void ReceiveSelectionDone(Object sender, EventArgs e)
        {
            if (NetworkManager.NetSession == null)
                return;

            //Receive Status Command and performa appropriated relative action
            //on charsel
            string status = NetworkManager.Receive("SSL0");

            if (string.IsNullOrEmpty(status))
                return;
            
            MenuScreen charSel = sender as MenuScreen;

            if (charSel == null)
                return;

            string outputBufElem = string.Empty;

            foreach (MenuEntry me in charSel.MenuEntries)
            {
                CharacterSelectorEntry entry = me as CharacterSelectorEntry;

                if (entry != null)
                {
                    // Entries named "ArrowSel" belong to the local player. Every other selector
                    // mirrors the remote player.
                    if (entry.Name.Contains("ArrowSel"))
                    {
                        //Not Active, buffer Current Entry Info
                        outputBufElem += "Ci"
                                       + entry.PlayerIndex.ToString()
                                       + "Sl"
                                       + entry.Selected.ToString()
                                       + "\n";
                    }
                    else
                    {
                        //Entry of interest
                        BackgroundSprite otherPlayerCharSprite = entry.ParentMenuScreen.AdditionalMenuScreenElements['c' + ContentEnums.STARTMENU + "CharSel2Sprite"] as BackgroundSprite;

                        if (otherPlayerCharSprite != null)
                        {
                            entry.Selected = true;
                            ContentManager content = DrunkGame.Instance.Content;
                            //dirty but no time to do it in another way
                            DrunkGame.Instance.GamePlayersList[4].CharacterName = entry.CharacterName;

                            DrunkGame.Instance.SoundManager.PlaySFX("1_clickoght");

                            otherPlayerCharSprite.AssetName = ContentEnums.TRANSPBKIMG;
                            otherPlayerCharSprite.IsDrawEnabled = true;
                            otherPlayerCharSprite.LoadContent(ref content);


                            //Buffer Current Entry Info
                            outputBufElem += "Ci"
                                           + entry.PlayerIndex.ToString()
                                           + "Sl"
                                           + entry.Selected.ToString()
                                           ;
                            // The buffer holds "Ci<index>Sl<selected>" for each local entry, each
                            // ended by a newline, followed by the remote entry.
                            DrunkGame.Instance.Output.Push(outputBufElem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// NOTE: this method must be attached to click event of master character selector or any ButtonEntry used
        /// to go to next menu when online session mode is active.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SendSelectedCharacterInfo(Object sender, ButtonEventArgs e)
        {
            MenuScreen mScreen = sender as MenuScreen;
            MenuEntry mEntry = sender as MenuEntry;

            if (mScreen == null && mEntry == null)
                return;

            List<MenuEntry> menuEntries;

            if(mScreen != null)
                menuEntries = mScreen.MenuEntries;
            else
                menuEntries = mEntry.ParentMenuScreen.MenuEntries;

            foreach (MenuEntry me in menuEntries)
            {
                CharacterSelectorEntry chEntry = me as CharacterSelectorEntry;

                //Flow here if characterselectNetwork from charsel exists
                if (chEntry != null && 
                    chEntry.Name.Contains("ArrowSel") && 
                    chEntry.Selectable && 
                    NetworkManager.NetSession != null)
                {
                    if (NetworkManager.NetSession.SessionState == NetworkSessionState.Lobby)
                    {
                        //Send Selected Character
                        NetworkManager.Send("SSL2", chEntry.CharacterName);

                        //Indirect call to right selected gamer
                        NetworkManager.NetSession.LocalGamers[0].IsReady = true;

                        // Only the first local arrow selector is sent.
                        break;
                    }
                    else
                    {
                        //info msg
                        if (e == null)
                            break;

                        DrunkHelper.MsgBox("Both players must be in a lobby to toggle me!", e.PlayerIndex);

                        break;
                    }
                }
            }
        }
        
        public void ReceiveLeaveReadySelection(Object sender, EventArgs e)
        {
            if (NetworkManager.NetSession == null)
                return;

            //Receive Status Command and performa appropriated relative action
            //on charsel
            string status = NetworkManager.Receive("SSL1");

            if (string.IsNullOrEmpty(status))
                return;

            MenuScreen charSel = sender as MenuScreen;

            if (charSel == null)
                return;

            foreach (MenuEntry me in charSel.MenuEntries)
            {
                CharacterSelectorEntry entry = me as CharacterSelectorEntry;

                // Only the mirror of the remote player is reset. The local arrow selector keeps
                // its state.
                if (entry != null && !entry.Name.Contains("ArrowSel"))
                {
                    entry.Selected = false;
                    entry.UpdateLinkedObject(ContentEnums.STARTMENU);

                    //fake transparent background
                    BackgroundSprite bkSprite = entry.ParentMenuScreen.AdditionalMenuScreenElements['c' + ContentEnums.STARTMENU + "CharSel2Sprite"] as BackgroundSprite;
                    bkSprite.AssetName = string.Empty;
                    bkSprite.ClearBackground();
                }
            }            
        }

        public void ReceiveSelectedCharacter(Object sender, EventArgs e)
        {
            MenuScreen charSel = sender as MenuScreen;

            if (charSel == null)
                return;


            //Receive Selected Character which should be different from current one otherwise it's pointless
            //to update
            string selectedChar = NetworkManager.Receive("SSL2");

            if (string.IsNullOrEmpty(selectedChar))
                return;


            //and Update
            string outputBufElem = string.Empty;

            foreach (MenuEntry me in charSel.MenuEntries)
            {
                //dont' proceed if characters are the same!
                CharacterSelectorEntry entry = me as CharacterSelectorEntry;

                if (entry != null)
                {
                    if (entry.Name.Contains("ArrowSel"))
                    {
                        //Not Active, buffer Current Entry Info
                        outputBufElem += "Ci"
                                       + entry.PlayerIndex.ToString()
                                       + "Sl"
                                       + entry.Selected.ToString()
                                       + "\n";
                    }
                    else
                    {
                        //Entry of interest
                        if (entry.CharacterName == selectedChar)
                            return;

                        ContentManager content = DrunkGame.Instance.Content;

                        entry.CharacterName = selectedChar;
                        // A new remote character arrives unselected. The remote side has to send
                        // "SSL0" again to confirm it.
                        entry.Selected = false;
                        entry.LoadContent(ref content);
                        entry.UpdateLinkedObject(ContentEnums.STARTMENU);

                        //Buffer Current Entry Info
                        outputBufElem += "Ci"
                                       + entry.PlayerIndex.ToString()
                                       + "Sl"
                                       + entry.Selected.ToString();
                        DrunkGame.Instance.Output.Push(outputBufElem);
                    }
                }
            }
        }

        /// <summary>
        /// Start new game resetting state and keeping in mind to change state on update callback method.
        /// Appply it to DataEntryID menu callback linked to selected menu data entry
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ResetGameState(Object sender, EventArgs e)
        {
            // Only the state that is active at the moment of the call is reset.
            DrunkGame.Instance.DrunkGameStateManager.GetActiveState().ResetGameState();
        }

        #endregion

        /// <summary>
        /// Rumbles controller (less than 1 second duration suggested!)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RumblePad(Object sender, ButtonEventArgs e)
        {
            List<string> argList = GetScriptArguments(sender, ScriptActions.RUMBLEPAD);

            //[0] seconds duration; [1] rum power left; [2] rum power right
            float secs = float.Parse(argList[0]);
            float rumLeft = float.Parse(argList[1]);
            float rumRight = float.Parse(argList[2]);

            PlayerIndex idx = e.PlayerIndex;

            // Vibrate takes its duration in milliseconds.
            DrunkGame.Instance.InputHandler.Vibrate(rumLeft, rumRight, secs * 1000, idx);
        }

        /// <summary>
        /// Enables post switch of the selected gamestate. To call from menu callback or other sender
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EnablePostSwitchEvent(Object sender, EventArgs e)
        {
            List<string> argList = GetScriptArguments(sender, ScriptActions.ENPOSTSW);

            string gStateName = argList[0];

            // GetState is used without a null check, so an unknown state name throws.
            DrunkGame.Instance.DrunkGameStateManager.GetState(gStateName).PostSwitchEventEnabled = true;
        }

        /// <summary>
        /// Disables post switch of the selected gamestate. To call from menu callback or other sender
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DisablePostSwitchEvent(Object sender, EventArgs e)
        {
            List<string> argList = GetScriptArguments(sender, ScriptActions.DISPOSTSW);

            string gStateName = argList[0];

            DrunkGame.Instance.DrunkGameStateManager.GetState(gStateName).PostSwitchEventEnabled = false;
        }

        /// <summary>
        /// Switches current game state into specified state if all character are selected.
        /// This method is attached to character selection screens: it adds up a flag everytime there 
        /// is a character selection that is expressed by a char sel entry of BEFORE we move next to a character selection screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SwitchGameStateWhenBothCharsIsSelected(Object sender, EventArgs e)
        {
            // A second trigger while a transition is already running would start another switch,
            // so it is ignored.
            if(DrunkGame.Instance.DrunkGameStateManager.isSwitchingState)
                return;

            MenuEntry meItem = sender as MenuEntry;
            MenuScreen msItem = sender as MenuScreen;

            if (meItem == null && msItem == null)
                return;

            List<MenuEntry> menuEntries;

            if(meItem != null)
                menuEntries = meItem.ParentMenuScreen.MenuEntries;
            else
                menuEntries = msItem.MenuEntries;

            bool bControllersMatching = true;
            string pIndex = string.Empty;

            foreach (MenuEntry me in menuEntries)
            {
                CharacterSelectorEntry c = me as CharacterSelectorEntry;

                if (c != null)
                {
                    // Starts true and is ANDed with every selector, so a single unselected entry
                    // blocks the switch.
                    bControllersMatching &= c.Selected;
                    pIndex += c.PlayerIndex.ToString() + SysStrConstants.SEP_SYM;
                }
            }

            //remove last separator in the chain
            pIndex = pIndex.Remove(pIndex.Length - 1, 1);

            if (!bControllersMatching)//All characters were not set yet return
                return;


            // In a session, the lobby ready flags of every gamer must also be set.
            if(NetworkManager.NetSession != null && !NetworkManager.NetSession.IsEveryoneReady)
                return;

            List<string> argList = GetScriptArguments(sender, nameof(SwitchGameStateWhenBothCharsIsSelected));

            string gamestate_name = argList[0];
            string upd_vars = argList[1];

            string updateVarName = "PLAYERINDEX";


            //WARNING: quick and dirty, please refactor if you want to re-use it
            if (gamestate_name == StateName.PARENTGAMESTATE)
            {
                DrunkGameState activeState = DrunkGame.Instance.DrunkGameStateManager.GetActiveState();

                // The active state's variable named by the second argument holds its own
                // "state|vars" pair, so the first field becomes the real target state and the
                // second becomes the variables to pass on.
                gamestate_name = ParseScriptArguments(activeState.GameStateVars[upd_vars])[0];

                upd_vars = ParseScriptArguments(activeState.GameStateVars[upd_vars])[1];
            }

            
            // The target state gets PLAYERINDEX before SwitchState runs, so the state it switches
            // into can already read which pads took part.
            DrunkGame.Instance.DrunkGameStateManager.GetState(gamestate_name).SetGameStateVar(updateVarName, pIndex);

            DrunkGame.Instance.DrunkGameStateManager.SwitchState(ref gamestate_name, ref upd_vars);
        }

        /// <summary>
        /// To be used in commit button callback, set a game state var available on the active state 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SetStateVar(Object sender, EventArgs e)
        {
            MenuScreen msItem = sender as MenuScreen;

            if (msItem == null)
                return;

            List<string> argList = GetScriptArguments(sender, ScriptActions.SETSTATEVAR);

            DrunkGame.Instance.DrunkGameStateManager.GetActiveState().SetGameStateVar(argList[0], argList[1]);
        }
        #endregion

        #region Character Selection Entry Scripts
        /// <summary>
        /// Select a character making it current and enable transparent background
        /// on a special transparent celled sprite used as background by a character entry screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SelectCharacter(Object sender, ButtonEventArgs e)
        {
            MenuEntry mEntry = sender as MenuEntry;

            if (mEntry == null)
                return;

            //Global action valid for all inputs governing a character selection element named as in charsel 1-2
            //Loop through menu screen entries to find out the character selection element
            foreach (MenuEntry me in mEntry.ParentMenuScreen.MenuEntries)
            {
                CharacterSelectorEntry entry = me as CharacterSelectorEntry;

                if (entry != null && entry.PlayerIndex == e.PlayerIndex)
                {
                    // Sprite keys are "CSelArrowSel" for the local arrow selector and
                    // "CSelCharSel" for a single selector. The indexer throws if the key is
                    // missing.
                    string transparentBkSpriteName = "CSel";

                    if (entry.Name.Contains("ArrowSel"))
                        transparentBkSpriteName += "ArrowSel"; //Central Element
                    else
                        transparentBkSpriteName += "CharSel"; //Single element
                    
                
                    //Characterentry's holder search
                    BackgroundSprite bkSprite = entry.ParentMenuScreen.AdditionalMenuScreenElements[transparentBkSpriteName] as BackgroundSprite;

                    if (bkSprite != null)
                    {
                        if (entry.Selectable)
                        {
                            entry.Selected = true;
                            ContentManager content = DrunkGame.Instance.Content;
                            // GamePlayersList is indexed by PlayerIndex, so pads One to Four map
                            // to slots 0 to 3.
                            DrunkGame.Instance.GamePlayersList[(int)e.PlayerIndex].CharacterName = entry.CharacterName;

                            DrunkGame.Instance.SoundManager.PlaySFX("1_clickoght");

                            bkSprite.AssetName = ContentEnums.TRANSPBKIMG;
                            bkSprite.IsDrawEnabled = true;
                            bkSprite.LoadContent(ref content);

                            //Make send Selection Done Command SSL0
                            if (NetworkManager.NetSession != null)
                            {
                                // Only the local arrow selector notifies the peer, because the
                                // other selector mirrors the remote player.
                                if(entry.Name.Contains("ArrowSel"))
                                    NetworkManager.Send("SSL0", "0");
                            }
                        }
                        else
                        {
                            //trap selection write msg disabled upon loading image
                            DrunkGame.Instance.SoundManager.PlaySFX("KalError");
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// Unselect current selected character and make transparent background sprite become invisible 
        /// into corresponding character holder sprite background.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UnselectCurrentSelectedCharacter(Object sender, ButtonEventArgs e)
        {
            MenuScreen mScreen = sender as MenuScreen;

            if (mScreen == null)
                return;


            foreach (MenuEntry me in mScreen.MenuEntries)
            {
                CharacterSelectorEntry entry = me as CharacterSelectorEntry;

                if (entry != null)
                {
                    if (entry.PlayerIndex == e.PlayerIndex)
                    {
                        entry.Selected = false;
                        //Character Selection done before, therefore disable transparent sprite

                        string transparentBkSpriteName = "CSel";

                        if (entry.Name.Contains("ArrowSel"))
                            transparentBkSpriteName += "ArrowSel"; //Central Element
                        else
                            transparentBkSpriteName += "CharSel"; //Single element

                        //Characterentry's holder search
                        if (mScreen.AdditionalMenuScreenElements.ContainsKey(transparentBkSpriteName))
                        {
                            BackgroundSprite bkSprite = mScreen.AdditionalMenuScreenElements[transparentBkSpriteName] as BackgroundSprite;

                            if (bkSprite == null)
                                continue;

                            bkSprite.AssetName = string.Empty;
                            bkSprite.IsDrawEnabled = false;
                        }

                        // The matching pad's entry is pushed without a newline, while every other
                        // entry is pushed ending in "\n".
                        DrunkGame.Instance.Output.Push("Ci" + entry.PlayerIndex.ToString() + "Sl" + entry.Selected.ToString());
                    }
                    else
                    {
                        //emergency msg
                        DrunkGame.Instance.Output.Push("Ci" + entry.PlayerIndex.ToString() + "Sl" + entry.Selected.ToString() + "\n");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Set currently selected menuEntry index.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ResetSelectedMenuEntry(Object sender, EventArgs e)
        {
            MenuEntry entry = sender as MenuEntry;

            if (entry == null)
                return;

            int index = 0;

            // Skips leading labels so that selection lands on the first entry that can be chosen.
            // If every entry is a label, the index runs past the end and throws.
            while (entry.ParentMenuScreen.MenuEntries[index] is LabelEntry)
                index++;

            entry.ParentMenuScreen.SelectedEntry = index;
        }

        #region Misc Script List
        /// <summary>
        /// Deactivate On Screen Display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DeactivateOSD(Object sender, EventArgs e)
        {
            DrunkGame.Instance.DrunkGameStateManager.DeActivateOSDMenu();
        }

        /// <summary>
        /// Change game state through script action passing an argumet (gamestate name) 
        /// that changes game state method performing a smooth transition effect
        /// </summary>
        /// <param name="sender"></param>
        public void SwitchGameState(Object sender, EventArgs e)
        {
            List<string> argList = GetScriptArguments(sender, ScriptActions.CHGGAMESTATE);

            string gamestate_name = argList[0];

            string upd_vars = string.Empty;

            // The update variables are optional, and an empty string is passed when they are
            // absent.
            if (argList.Count > 1)
                upd_vars = argList[1];

            if (!string.IsNullOrEmpty(gamestate_name))
            {
                DrunkGame.Instance.DrunkGameStateManager.SwitchState(ref gamestate_name, ref upd_vars);

            }
        }

        /// <summary>
        /// Play the selected sound fx
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PlaySoundFx(Object sender, EventArgs e)
        {
            List<string> argList = GetScriptArguments(sender, ScriptActions.PLAYSFX);

            string sfxName = argList[0];

            if (!string.IsNullOrEmpty(sfxName))
                DrunkGame.Instance.SoundManager.PlaySFX(sfxName);
        }

        /// <summary>
        /// Script action for value slider in options in start menu game state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ScreenDimensionsScale(Object sender, ValueEventArgs e)
        {
            ContentManager content = DrunkGame.Instance.Content;

            // Slider values from 0 to 100 become a scale factor, so 85 gives 0.85.
            DrunkGame.Instance.SpriteBatch.ScreenDimensions = e.Value / 100.0f;
            // Menus are rebuilt so that their displayed values follow the new setting.
            DrunkGame.Instance.DrunkGameStateManager.UpdateMenuContentsAndValues(ref content);
        }

        /// <summary>
        /// Script action for value slider in options in start menu game state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ScreenHorizontalPositionAdj(Object sender, ValueEventArgs e)
        {
            ContentManager content = DrunkGame.Instance.Content;

            float y = DrunkGame.Instance.SpriteBatch.ScreenPositionAdjust.Y;
            // Only the X axis changes, and the current Y is kept.
            DrunkGame.Instance.SpriteBatch.ScreenPositionAdjust = new Vector2(e.Value, y);
            DrunkGame.Instance.DrunkGameStateManager.UpdateMenuContentsAndValues(ref content);
        }

        /// <summary>
        /// Script action for value slider in options in start menu game state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ScreenVerticalPositionAdj(Object sender, ValueEventArgs e)
        {
            ContentManager content = DrunkGame.Instance.Content;

            float x = DrunkGame.Instance.SpriteBatch.ScreenPositionAdjust.X;
            // Only the Y axis changes, and the current X is kept.
            DrunkGame.Instance.SpriteBatch.ScreenPositionAdjust = new Vector2(x, e.Value);
            DrunkGame.Instance.DrunkGameStateManager.UpdateMenuContentsAndValues(ref content);
        }


        /// <summary>
        /// Script action for value slider in sound options in start menu game state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ChangeBgMusicVolume(Object sender, ValueEventArgs e)
        {
            ContentManager content = DrunkGame.Instance.Content;

            // The 0 to 100 slider is mapped to a 0 to 1 volume, so 50 gives 0.5.
            DrunkGame.Instance.SoundManager.BgVolume = e.Value / 100.0f;
            DrunkGame.Instance.DrunkGameStateManager.UpdateMenuContentsAndValues(ref content);
        }

        /// <summary>
        /// Script action for value slider in sound options in start menu game state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ChangeSfxVolume(Object sender, ValueEventArgs e)
        {
            ContentManager content = DrunkGame.Instance.Content;

            DrunkGame.Instance.SoundManager.SfxVolume = e.Value / 100.0f;
            DrunkGame.Instance.DrunkGameStateManager.UpdateMenuContentsAndValues(ref content);
        }

        public void ExitGame(Object sender, EventArgs e)
        {
            //If trial mode enabled reroute to purchase game state
            if (Guide.IsTrialMode &&
                DrunkGame.Instance.DrunkGameStateManager.GetActiveState().StateName != "PurchaseGameWindow")
            {
                //forcibly performs transition
                string nextStateName = "PurchaseGameWindow";
                string stateParams = string.Empty;
                DrunkGame.Instance.DrunkGameStateManager.SwitchState(ref nextStateName, ref stateParams);
                
                return;
            }

            DrunkGame.Instance.Exit();
        }

        /// <summary>
        /// Script action to show the Market Place page in case of trial mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void BuyTheGame(Object sender, ButtonEventArgs e)
        {
            // Outside trial mode there is nothing to buy, so the call is ignored.
            if (!Guide.IsTrialMode)
                return;

            try
            {
                Guide.ShowMarketplace(e.PlayerIndex);
            }
            catch (Exception ex)
            {
                // A failure opening the marketplace is shown to the player instead of ending the
                // game.
                DrunkHelper.MsgBox(ex.Message, e.PlayerIndex);
            }
        }
        #endregion 
    }
}
