/*
 * Tests the library's rules and helpers through their public results. Player progress is covered
 * from defaults through wins, levels, checksum and an XML round trip. Other tests cover the
 * fixed-capacity string buffer and its line wrapping, text-to-vector parsing, named profiles with
 * nested and pooled timing, the async result's complete and fail paths, and a save and load of
 * player data through storage under a temporary root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DrunkLib.Core;
using DrunkLib.Store;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Xunit;

namespace DrunkLib.Tests
{
    /// <summary>
    /// Each test builds its own progress object, so none depends on state left by another.
    /// </summary>
    public class PlayerGameProgressTests
    {
        /// <summary>
        /// Six names, so the default locks some and leaves others open; Alien and Cristobal are the
        /// cases asserted.
        /// </summary>
        static readonly List<string> Names = new List<string> { "Alien", "Ninja", "Cristobal", "Gandharva", "Hurricane", "Markany" };

        [Fact]
        public void DefaultLocksAllButTheFourStarters()
        {
            // This overload takes the pad index, which is kept in pindex; the other overload used
            // below takes only the list.
            PlayerGameProgress p = PlayerGameProgress.Default(Names, PlayerIndex.Two);
            Assert.True(p.locked["Alien"]);
            Assert.False(p.locked["Cristobal"]);
            Assert.Equal(0, p.exp["Ninja"]);
            Assert.Equal(1, p.level["Ninja"]);
            Assert.Equal(PlayerIndex.Two, p.pindex);

            // A list without the four starters unlocks none and adds none, so it serializes.
            PlayerGameProgress few = PlayerGameProgress.Default(new List<string> { "Alien" });
            Assert.Equal(new[] { "Alien" }, few.CharactersList());
            few.SerializeXML(Path.GetTempFileName());
        }

        [Fact]
        public void LevelsFollowTheGaussSeries()
        {
            PlayerGameProgress p = new PlayerGameProgress();
            // Level thresholds checked here are 1000 exp for level 2 and 3000 for level 3, that is
            // 1000 times 1 and 1000 times (1+2), so 2999 is still level 2.
            Assert.Equal(1, p.getlevel(0));
            Assert.Equal(2, p.getlevel(2999));
            Assert.Equal(3, p.getlevel(3000));
            // gauss_serie(5) is 1+2+3+4+5 = 15.
            Assert.Equal(15.0, DrunkHelper.gauss_serie(5));
            Assert.Equal(55UL, DrunkHelper.fibonacci(10));
        }

        [Fact]
        public void WinsAddExpAndStoreTheNewLevelOnce()
        {
            PlayerGameProgress p = PlayerGameProgress.Default(Names);
            // A snapshot of the message count, so only the messages raised by these wins are
            // counted.
            int before = DrunkHelper.msgcount();
            // One battle win gives 500 exp, still under the 1000 needed for level 2.
            Assert.True(p.win_battle("Alien"));
            Assert.Equal(500, p.exp["Alien"]);
            Assert.Equal(1, p.level["Alien"]);
            Assert.True(p.win_battle("Alien"));
            Assert.Equal(2, p.level["Alien"]);
            // The multiplayer and system-link wins add 200 exp between them, going from 1000 to
            // 1200.
            Assert.True(p.win_multiplayer("Alien"));
            Assert.True(p.win_systemlink("Alien"));
            Assert.Equal(1200, p.exp["Alien"]);
            // One level-up message only, at 1000 exp: the level was stored by that win.
            Assert.Equal(before + 1, DrunkHelper.msgcount());
            // Ninja goes from 0 to 3000 exp, exactly the level-3 threshold.
            Assert.True(p.win_xboxlive("Ninja", 5, 3));
            Assert.Equal(3000, p.exp["Ninja"]);
            Assert.Equal(3, p.level["Ninja"]);
            // A name not in the progress is refused with false.
            Assert.False(p.win_battle("Nobody"));
        }

        [Fact]
        public void CheckChangesWithProgressAndSurvivesXmlRoundTrip()
        {
            PlayerGameProgress p = PlayerGameProgress.Default(Names);
            // Check is repeatable while nothing changes, and a win changes it.
            long first = p.Check();
            Assert.Equal(first, p.Check());
            p.win_battle("Ninja");
            Assert.NotEqual(first, p.Check());

            string file = Path.GetTempFileName();
            p.SerializeXML(file);
            PlayerGameProgress back = new PlayerGameProgress().DeserializeXML(file);
            Assert.Equal(p.exp, back.exp);
            Assert.Equal(p.level, back.level);
            Assert.Equal(p.locked, back.locked);
            // The check field read back from the file equals Check recomputed on the original.
            Assert.Equal(p.Check(), back.check);
        }
    }

    public class BufferAndHelperTests
    {
        [Fact]
        public void BufferDropsTheOldestPastCapacityAndDumpsInOrder()
        {
            BufferCircolareStr b = new BufferCircolareStr(3);
            Assert.Equal("", b.Dump());
            b.Push("a"); b.Push("b"); b.Push("c");
            // Push returns the count, which stays at capacity 3 once "a" is dropped.
            Assert.Equal(3, b.Push("d"));
            // TailRead gives the oldest entry without removing it; TailPop below removes it.
            Assert.Equal("b", b.TailRead());
            Assert.Equal("b\nc\nd\n", b.Dump());
            Assert.Equal("b", b.TailPop());
            Assert.Equal("c\nd\n", b.Dump());
        }

        [Fact]
        public void WrapBreaksLinesUnderTheLength()
        {
            // A tab separates words too; " aa bb cc" is 9 characters and adding " dddd" would
            // reach 14, over the limit of 10.
            Assert.Equal(new[] { " aa bb cc", "dddd" }, BufferCircolareStr.Wrap("aa bb\tcc dddd", 10));
            // A span from a word starting with '|' to the next '|' stays on one line.
            Assert.Equal(new[] { " |aa bb cc dd| ee" }, BufferCircolareStr.Wrap("|aa bb cc dd| ee", 6));
            BufferCircolareStr b = new BufferCircolareStr(2);
            // Print stores the wrapped lines as one entry joined by '¬', so a capacity of 2 is
            // enough.
            b.Print("aa bb cc dddd", 10);
            Assert.Equal(" aa bb cc¬dddd\n", b.Dump());
        }

        [Fact]
        public void VectorsParseFromText()
        {
            // A comma, a space, or a comma followed by a space all separate the two numbers.
            Assert.Equal(new Vector2(1.5f, 2f), DrunkHelper.ToVector2("1.5,2"));
            Assert.Equal(new Vector2(-3f, 4.25f), DrunkHelper.ToVector2("-3 4.25"));
            Assert.Equal(new Vector2(1f, 2f), DrunkHelper.ToVector2("1, 2"));
        }
    }

    public class ProfileAndAsyncTests
    {
        [Fact]
        public void NestedEnterExitRecordsOneSessionInItsSlot()
        {
            Profile p = Profile.Get("nested-test");
            Assert.Same(p, Profile.Get("nested-test"));
            p.Enter();
            p.Enter();
            p.Exit();
            // An inner Exit does not end the session; only the outermost Exit records it.
            Assert.Equal(0, p.Sessions);
            Thread.Sleep(2);
            p.Exit();
            Assert.Equal(1, p.Sessions);
            // Over 1 ms, so past the first two histogram bounds.
            Assert.Equal(0, p.Slots[0] + p.Slots[1]);
            Assert.Equal(1, p.Slots[2] + p.Slots[3] + p.Slots[4]);
            // With one recorded session its length is both the total and the maximum.
            Assert.Equal(p.TotalTicks, p.MaximumTicks);
        }

        [Fact]
        public void MeasureReusesPooledMeasurers()
        {
            Profile p = Profile.Get("measure-test");
            IDisposable first = p.Measure();
            using (p.Measure()) { }
            // The inner measure sits inside the still-open first one, so nothing is recorded yet.
            Assert.Equal(0, p.Sessions);
            first.Dispose();
            // Disposing the same measurer twice records it once.
            first.Dispose();
            Assert.Equal(1, p.Sessions);
            IDisposable again = p.Measure();
            again.Dispose();
            Assert.Equal(2, p.Sessions);
        }

        [Fact]
        public void AsyncResultCompletesOrFails()
        {
            int calls = 0;
            DrunkAsyncResult ok = new DrunkAsyncResult(r => calls++, "state");
            // The callback runs on Complete and again on Fail, which brings calls to 2.
            ok.Complete();
            Assert.True(ok.IsCompleted);
            Assert.True(ok.AsyncWaitHandle.WaitOne(0));
            Assert.Equal("state", ok.AsyncState);

            DrunkAsyncResult bad = new DrunkAsyncResult(r => calls++, null);
            WaitHandle h = bad.AsyncWaitHandle;
            bad.Fail("broken");
            // A failure sets IsFailed and the handle but leaves IsCompleted false.
            Assert.False(bad.IsCompleted);
            Assert.True(bad.IsFailed);
            Assert.Equal("broken", bad.error);
            Assert.True(h.WaitOne(0));
            Assert.Equal(2, calls);

            // A handle asked for only after the failure starts set too.
            DrunkAsyncResult late = new DrunkAsyncResult(null, null);
            late.Fail();
            Assert.True(late.AsyncWaitHandle.WaitOne(0));
        }
    }

    public class StorageManagerDataTests
    {
        public StorageManagerDataTests()
        {
            // xUnit builds a new instance for each test, so the storage root is set before every
            // test.
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Path.Combine(Path.GetTempPath(), "drunklib-tests"));
        }

        [Fact]
        public void PlayerDataRoundTripsThroughTheStorageDevice()
        {
            StorageManager sm = new StorageManager();
            StorageManager.PlayerData data = new StorageManager.PlayerData { name = "Ninja", position = new Vector2(3, 4) };
            sm.SaveData("datatest", PlayerIndex.Three, data);
            // The file is loaded by name from the same container and player index it was saved
            // under.
            StorageManager.PlayerData back = sm.LoadData("datatest", PlayerIndex.Three, "storage_manager_playerdata");
            Assert.Equal("Ninja", back.name);
            Assert.Equal(new Vector2(3, 4), back.position);
            // A missing file gives back data whose name is null instead of throwing.
            Assert.Null(sm.LoadData("datatest", PlayerIndex.Three, "missing").name);
        }
    }
}
