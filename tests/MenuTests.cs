/*
 * Drives the example's start menu and in-game OSD menu with virtual pads, one ExampleRunner per
 * test, and checks what the entries' scripts do: screen changes, going back with B, visibility
 * groups, sound cues, state switches, volume and screen settings, character selection, and which
 * pads may drive a menu. Small helpers read the active screen's selected entry, find an entry by
 * screen and name, walk down to a named entry and flick the left stick. Each helper advances the
 * game by frames, so every assertion follows the frames that let the input be read. Pixel checks
 * assume the picture is drawn at 0.9 scale inside the title-safe offset (64, 36).
 */
using System;
using System.IO;
using DrunkExample;
using DrunkLib.Core;
using DrunkLib.Menu;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrunkLib.Tests
{
    /// <summary>
    /// Menus, value entries, character selection and the in-game menu, driven
    /// through the example's start menu and OSD menu with the pad.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// The OSD state's menu, read through the state manager; the tests read it before the OSD
        /// is first opened.
        /// </summary>
        static DrunkMenu Osd(ExampleRunner run)
        {
            return run.Game.DrunkGameStateManager.OSDGameState.MenuScreenManager.Menu;
        }

        /// <summary>
        /// The entry at the active screen's SelectedEntry index. If no screen is active, reading
        /// its entries throws.
        /// </summary>
        static MenuEntry Selected(DrunkMenu menu)
        {
            MenuScreen screen = menu.GetActiveScreen();
            return screen.MenuEntries[screen.SelectedEntry];
        }

        /// <summary>
        /// Finds the first entry with that name on the named screen, visible or not, and casts it.
        /// A missing name gives null; an entry of another type throws InvalidCastException.
        /// </summary>
        static T Entry<T>(DrunkMenu menu, string screen, string name) where T : MenuEntry
        {
            return (T)menu.GetScreen(screen).MenuEntries.Find(e => e.Name == name);
        }

        /// <summary>Title, then the start menu's main screen.</summary>
        internal static void OpenStartMenu(ExampleRunner run)
        {
            // Start leaves the title; SwitchTo then waits until the menu state is active and its
            // switch has finished.
            run.Press(Buttons.Start);
            run.SwitchTo(ContentEnums.STARTMENU);
        }

        /// <summary>Moves down the active screen until the named entry is selected.</summary>
        internal static void Go(ExampleRunner run, DrunkMenu menu, string name)
        {
            // At most 20 presses of four frames each, so a name that never comes up fails at the
            // assertion instead of looping. Because selection wraps past the last entry, the walk
            // can reach entries above the current one.
            for (int i = 0; i < 20 && Selected(menu).Name != name; i++)
                run.Press(Buttons.DPadDown);
            Assert.Equal(name, Selected(menu).Name);
        }

        /// <summary>
        /// Pushes the left stick fully to x for two frames, then centres it for two more. The stick
        /// is read once per flick: an edited value moves by one step, and on the pads screen a pad
        /// moves by one side.
        /// </summary>
        static void Stick(ExampleRunner run, VirtualGamePad pad, float x)
        {
            pad.SetLeftStick(new Vector2(x, 0));
            run.Frames(2);
            pad.SetLeftStick(Vector2.Zero);
            run.Frames(2);
        }


        [Fact]
        public void MainMenuButtonsRunTheirScriptsBGoesBackAndTrialEntriesAnswerWithTheGuide()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                OpenStartMenu(run);
                DrunkMenu menu = run.StartMenu;
                Assert.Equal("MAIN", menu.GetActiveScreen().MenuTitle);

                // ChangeVisibilityToEntriesGroup, with its two groups "more|less".
                Go(run, menu, "More");
                run.Press(Buttons.A);
                // Rumble becomes visible only after More's script has switched the groups.
                Assert.True(Entry<ButtonEntry>(menu, "MAIN", "Rumble").Visible);
                // An entry built in code registers its scripts when it is made visible.
                ButtonEntry built = new ButtonEntry("Built");
                built.ScriptList.Add(new Script { EventName = ScriptEvents.CLICK, Action = ScriptActions.PLAYSFX });
                built.Visible = false;
                // Turning Visible off and then on is what runs the registration that
                // IsRegisteredEvents reports.
                built.Visible = true;
                Assert.True(built.IsRegisteredEvents);

                // ChangeMenu; B goes back to the screen's OnBackGoToMenu.
                Go(run, menu, "Options");
                run.Press(Buttons.A);
                // The options screen's title comes from the language resources, so it is compared
                // with LangResource rather than a literal.
                Assert.Equal(LangResource.AudioOptionsScreenTitle, menu.GetActiveScreen().MenuTitle);
                run.Press(Buttons.B);
                Assert.Equal("MAIN", menu.GetActiveScreen().MenuTitle);

                // EnablePostSwitchEvent then ChangeMenu.
                Go(run, menu, "Versus");
                run.Press(Buttons.A);
                Assert.Equal("PADS", menu.GetActiveScreen().MenuTitle);
                // The flag is read from the start menu state, where the Versus entry's script set
                // it before changing the screen.
                Assert.True(run.Game.DrunkGameStateManager.GetState(ContentEnums.STARTMENU).PostSwitchEventEnabled);
                run.Press(Buttons.B);

                // In trial the entry answers with the Guide's message box and runs nothing.
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                // The Guide's message box writes its text to the console here, so output is
                // captured; finally restores the real writer even if Go or Press fails.
                Console.SetOut(output);
                try
                {
                    Go(run, menu, "Extras");
                    run.Press(Buttons.A);
                    run.Frames(2);
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains(MenuScreen.DisabledInTrialModeText, output.ToString());
                // Nothing has started a state switch after the trial message.
                Assert.False(run.Game.DrunkGameStateManager.isSwitchingState);

                // PlaySoundFx then SwitchGameState.
                Go(run, menu, "Play");
                run.Press(Buttons.A);
                // The cue is checked right after the press, before SwitchTo runs the frames of the
                // switch.
                Assert.Equal("Menu/MenuSelect", run.Game.SoundManager.SfxCue.Name);
                run.SwitchTo(ExampleGame.PlayState);
            }
        }

        [Fact]
        public void NavigationWrapsAroundAndSkipsLabelsHiddenAndDisabledEntries()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                OpenStartMenu(run);
                DrunkMenu menu = run.StartMenu;
                MenuScreen main = menu.GetActiveScreen();
                // Up from Play wraps to the last index, and down from there wraps back to Play.
                run.Press(Buttons.DPadUp);
                Assert.Equal(main.MenuEntries.Count - 1, main.SelectedEntry);
                run.Press(Buttons.DPadDown);
                Assert.Equal("Play", Selected(menu).Name);

                Go(run, menu, "Exit");
                run.Press(Buttons.DPadDown);
                // Down from Exit reaches Versus. From there two presses down reach Extras, yet one
                // press up from Extras gives Options, so each press moves to the next entry that
                // can be selected.
                Assert.Equal("Versus", Selected(menu).Name);
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.DPadDown);
                Assert.Equal("Extras", Selected(menu).Name);
                run.Press(Buttons.DPadUp);
                Assert.Equal("Options", Selected(menu).Name);
            }
        }

        [Fact]
        public void SpinListAndCheckBoxesEditWithAAndRaiseTheirEventsIntoScripts()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                OpenStartMenu(run);
                DrunkMenu menu = run.StartMenu;
                Go(run, menu, "Options");
                run.Press(Buttons.A);
                // The label on top is passed by.
                Assert.Equal("Music", Selected(menu).Name);
                SpinBoxEntry music = (SpinBoxEntry)Selected(menu);

                // A starts editing: the pad left and right change the value by one, the stick by
                // the step, and up or down no longer move the selection.
                run.Press(Buttons.A);
                run.Press(Buttons.DPadLeft);
                // Music starts at 100, so one press left gives 99. The stick then takes 10 more,
                // giving 89, so the stick's step here is 10.
                Assert.Equal(99, music.Value);
                Stick(run, run.Pad, -1);
                Assert.Equal(89, music.Value);
                // The volume follows the value divided by 100: 89 gives 0.89, compared to three
                // decimals.
                Assert.Equal(0.89f, run.Game.SoundManager.BgVolume, 3);
                run.Press(Buttons.DPadDown);
                // While the entry is being edited, down keeps the same entry selected; B ends
                // editing, and down then moves on to Effects.
                Assert.Same(music, Selected(menu));
                run.Press(Buttons.B);
                run.Press(Buttons.DPadDown);
                Assert.Equal("Effects", Selected(menu).Name);

                run.Press(Buttons.DPadDown);
                Assert.Equal("Style", Selected(menu).Name);
                run.Press(Buttons.A);
                run.Press(Buttons.DPadRight);
                // Changing the Style list's value plays the ValueSpin cue from the entry's change
                // script.
                Assert.Equal("Menu/ValueSpin", run.Game.SoundManager.SfxCue.Name);
                run.Press(Buttons.B);

                run.Press(Buttons.DPadDown);
                Assert.Equal("ShowTip", Selected(menu).Name);
                LabelEntry tip = Entry<LabelEntry>(menu, LangResource.AudioOptionsScreenTitle, "Tip");
                run.Press(Buttons.A);
                // Each A toggles the check box, and its script shows or hides the Tip label to
                // match.
                Assert.True(tip.Visible);
                run.Press(Buttons.A);
                Assert.False(tip.Visible);
                run.Frames(2);
                // Saved as a picture for inspection only; nothing is asserted on it.
                run.Screenshot("/tmp/menu-options.png");
            }
        }

        [Fact]
        public void SpinBoxClampsItsValueToItsBounds()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                OpenStartMenu(run);
                DrunkMenu menu = run.StartMenu;
                Go(run, menu, "Options");
                run.Press(Buttons.A);
                SpinBoxEntry music = (SpinBoxEntry)Selected(menu);
                run.Press(Buttons.A);
                run.Press(Buttons.DPadRight);
                // From 100, right stays at 100.
                Assert.Equal(100, music.Value);
                run.Press(Buttons.DPadLeft);
                run.Press(Buttons.DPadLeft);
                Stick(run, run.Pad, 1);
                // Two presses left give 98. One stick step right would give 108 but is clamped to
                // 100, and the volume to 1.
                Assert.Equal(100, music.Value);
                Assert.Equal(1f, run.Game.SoundManager.BgVolume);
            }
        }

        [Fact]
        public void PadsGoToTheSidesThenTheirCharactersAreSelectedAndPlayStartsWithBothPads()
        {
            using (ExampleRunner run = new ExampleRunner())
            using (VirtualGamePad unplugged = VirtualGamePad.Attach())
            {
                OpenStartMenu(run);
                DrunkMenu menu = run.StartMenu;
                Go(run, menu, "Versus");
                run.Press(Buttons.A);

                // Pad two goes right and is unplugged, which frees its place; plugged in again,
                // it goes right once more.
                Stick(run, unplugged, 1);
                unplugged.Detach();
                run.Frames(2);
                using VirtualGamePad two = VirtualGamePad.Attach();
                // Two frames let the event step see the new pad before its stick is moved.
                run.Frames(2);

                // Pad one to the left, pad two to the right, A on both: the next screen follows.
                Stick(run, run.Pad, -1);
                Stick(run, two, 1);
                run.Screenshot("/tmp/menu-pads.png");
                // Screen points at 0.9 scale plus the title-safe offset, 5 pixels in: (308, 84)
                // becomes (64 + 277 + 5, 36 + 75 + 5) = (346, 116), and (908, 168) becomes (886,
                // 192). The int casts truncate 277.2 and 75.6. Each point must have a red value
                // above 100.
                Assert.True(run.Pixel(64 + (int)(0.9f * 308) + 5, 36 + (int)(0.9f * 84) + 5).R > 100);
                Assert.True(run.Pixel(64 + (int)(0.9f * 908) + 5, 36 + (int)(0.9f * 168) + 5).R > 100);
                run.Press(Buttons.A);
                run.Press(Buttons.A, two);
                // The CHARSEL screen can take some frames to appear, and GetActiveScreen can be
                // null in between, hence the null check.
                run.RunUntil(() => menu.GetActiveScreen() != null && menu.GetActiveScreen().MenuTitle == "CHARSEL", 60);

                MenuScreen charsel = menu.GetActiveScreen();
                CharacterSelectorEntry left = Entry<CharacterSelectorEntry>(menu, "CHARSEL", "leftSide");
                CharacterSelectorEntry right = Entry<CharacterSelectorEntry>(menu, "CHARSEL", "rightSide");
                global::DrunkLib.GameStates.DrunkGameState menuState = run.Game.DrunkGameStateManager.GetState(ContentEnums.STARTMENU);

                // Pad one highlights the locked Alien: shown black, refused.
                run.Press(Buttons.DPadRight);
                Assert.Equal("Alien", left.CharacterName);
                Assert.False(left.Selectable);
                // LinkedTo names the start menu state's background sprite that shows the
                // highlighted character.
                Assert.Equal("QuestionMark", menuState.GetBackgroundSprite(left.LinkedTo).AssetName);
                run.Frames(2);
                run.Screenshot("/tmp/menu-charsel.png");
                // 0.9 × 305 = 274.5 and 0.9 × 355 = 319.5 truncate to 274 and 319, giving pixel
                // (338, 355), which lies on that sprite.
                Assert.Equal(Color.Black, run.Pixel(64 + (int)(0.9f * 305), 36 + (int)(0.9f * 355)));
                run.Press(Buttons.A);
                // A on a character that cannot be selected leaves the selector unselected.
                Assert.False(left.Selected);

                // Ninja is selected, moving away unselects it, and it is selected again.
                run.Press(Buttons.DPadLeft);
                run.Press(Buttons.A);
                Assert.True(left.Selected);
                // Selecting stores the character's name on the first player.
                Assert.Equal("Ninja", run.Game.GamePlayersList[0].CharacterName);
                Graphics2D.BackgroundSprite selectedMark = (Graphics2D.BackgroundSprite)charsel.AdditionalMenuScreenElements["CSelCharSel"];
                Assert.Equal(ContentEnums.TRANSPBKIMG, selectedMark.AssetName);
                run.Press(Buttons.DPadRight);
                Assert.False(left.Selected);
                // Moving the highlight away clears both the selection and the drawing of the
                // selection mark.
                Assert.False(selectedMark.IsDrawEnabled);
                run.Press(Buttons.DPadLeft);
                run.Press(Buttons.A);

                // Pad two's selection completes it: Play follows with both pads.
                run.Press(Buttons.A, two);
                run.SwitchTo(ExampleGame.PlayState);
                global::DrunkLib.GameStates.DrunkGameState play = run.Game.DrunkGameStateManager.GetActiveState();
                // Play receives both pad indices joined by "|", and the Versus mode.
                Assert.Equal("One|Two", play.GameStateVars["PLAYERINDEX"]);
                Assert.Equal("Versus", play.StateMode);
                // The menu's post-switch event left the selectors unselected.
                Assert.False(left.Selected);
                Assert.False(right.Selected);
            }
        }

        [Fact]
        public void OsdMenuOpensOverPlayShowsTheCurrentValuesAndSetsScreenAndSound()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                // Music at 90 from the start menu's options.
                OpenStartMenu(run);
                DrunkMenu menu = run.StartMenu;
                Go(run, menu, "Options");
                run.Press(Buttons.A);
                run.Press(Buttons.A);
                // The stick takes one step of 10 from 100, leaving music at 90. The two B presses
                // end editing and leave the options screen.
                Stick(run, run.Pad, -1);
                run.Press(Buttons.B);
                run.Press(Buttons.B);
                Go(run, menu, "Play");
                run.Press(Buttons.A);
                run.SwitchTo(ExampleGame.PlayState);

                DrunkMenu osd = Osd(run);
                run.Press(Buttons.Start);
                Assert.True(run.Game.DrunkGameStateManager.OSDGameState.IsActive);
                Go(run, osd, "Audio");
                run.Press(Buttons.A);
                // The OSD's music entry shows the 90 set from the start menu, so both menus read
                // the same value.
                Assert.Equal(90, ((SpinBoxEntry)Selected(osd)).Value);
                run.Press(Buttons.A);
                run.Press(Buttons.DPadLeft);
                // One press left gives 89, and the volume 0.89.
                Assert.Equal(0.89f, run.Game.SoundManager.BgVolume, 3);
                run.Press(Buttons.B);
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.A);
                run.Press(Buttons.DPadLeft);
                // The entry below is effects; one press left gives 0.99.
                Assert.Equal(0.99f, run.Game.SoundManager.SfxVolume, 3);
                run.Press(Buttons.B);
                run.Press(Buttons.B);

                Go(run, osd, "System");
                run.Press(Buttons.A);
                SpinBoxEntry scale = Entry<SpinBoxEntry>(osd, LangResource.SystemOptionsScreenTitle, "Scale");
                Assert.Equal(90, scale.Value);
                run.Press(Buttons.A);
                run.Press(Buttons.DPadRight);
                // The first entry of the system screen moves the picture by one in x; the next one
                // moves it by -1 in y.
                Assert.Equal(new Vector2(1, 0), run.Game.SpriteBatch.ScreenPositionAdjust);
                run.Press(Buttons.B);
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.A);
                run.Press(Buttons.DPadLeft);
                Assert.Equal(new Vector2(1, -1), run.Game.SpriteBatch.ScreenPositionAdjust);
                run.Press(Buttons.B);
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.A);
                Stick(run, run.Pad, -1);
                run.Press(Buttons.B);
                Assert.Equal(0.85f, run.Game.SpriteBatch.ScreenDimensions, 3);
                run.Frames(2);
                run.Screenshot("/tmp/menu-osd.png");

                // Start closes it; the smaller picture leaves a wider black border.
                run.Press(Buttons.Start);
                Assert.False(run.Game.DrunkGameStateManager.OSDGameState.IsActive);
                run.Frames(2);
                run.Screenshot("/tmp/menu-osd-closed.png");
                // The offset (64, 36) is half of 10 percent of 1280 by 720. At 0.85 the same rule
                // gives (96, 54), so (80, 45) lies in the black border only once the picture has
                // shrunk.
                Assert.Equal(Color.Black, run.Pixel(80, 45));
            }
        }

        [Fact]
        public void OnlyTheControllingPlayersDriveAMenu()
        {
            using (ExampleRunner run = new ExampleRunner())
            using (VirtualGamePad two = VirtualGamePad.Attach())
            {
                OpenStartMenu(run);
                DrunkMenu menu = run.StartMenu;
                Go(run, menu, "Play");
                run.Press(Buttons.A);
                run.SwitchTo(ExampleGame.PlayState);

                // Opened and closed once, the OSD menu is then driven only by the pad that opens it.
                DrunkMenu osd = Osd(run);
                // Start three times opens, closes and reopens the OSD, each time with pad one.
                run.Press(Buttons.Start);
                run.Press(Buttons.Start);
                run.Press(Buttons.Start);
                run.Press(Buttons.DPadDown, two);
                // Pad two's down is ignored, so Resume stays selected.
                Assert.Equal("Resume", Selected(osd).Name);
                run.Press(Buttons.Start, two);
                // Pad two's Start does not close it either.
                Assert.True(run.Game.DrunkGameStateManager.OSDGameState.IsActive);
                run.Press(Buttons.DPadDown);
                // Pad one still drives it: one press down moves from Resume to Quit.
                Assert.Equal("Quit", Selected(osd).Name);
                run.Press(Buttons.Start);
                Assert.False(run.Game.DrunkGameStateManager.OSDGameState.IsActive);
            }
        }
    }
}
