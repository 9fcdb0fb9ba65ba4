/*
 * Times named sections of code with the Stopwatch. Get hands out one shared Profile per name.
 * Enter and Exit may nest, and only the outermost pair is timed; it adds to the session count, the
 * total and the maximum, and to one of five duration buckets. Measure wraps Enter and Exit in a
 * disposable Measurer, which on Dispose returns itself to a static pool. Dump writes every
 * profile's figures to the game's logger and can reset them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DrunkLib.Core
{
    public partial class Profile
    {
        internal string Name;
        internal long TotalTicks, Sessions, MaximumTicks;
        /// <summary>
        /// Counts Enter calls not yet matched by an Exit; only the outermost pair is timed.
        /// </summary>
        private int Level;
        private long _enter;
        internal int[] Slots = new int[5];

        internal Profile(string Name)
        {
            this.Name = Name;
            // Bucket bounds of 0.1, 1, 10 and 100 ms, expressed in Stopwatch ticks. The array is
            // static, so each construction writes the same values again.
            Slot[0] = Stopwatch.Frequency / 10000L;
            Slot[1] = Stopwatch.Frequency / 1000L;
            Slot[2] = Stopwatch.Frequency / 100L;
            Slot[3] = Stopwatch.Frequency / 10L;
        }

        internal static long[] Slot = new long[4];
        private static Dictionary<string, Profile> Profiles = new Dictionary<string, Profile>();

        /// <summary>
        /// Level and the entry time are left alone, so a measurement still open finishes normally.
        /// </summary>
        internal void Reset()
        {
            TotalTicks = 0L;
            Sessions = 0L;
            MaximumTicks = 0L;
            Slots = new int[5];
        }

        public void Enter()
        {
            if (Level == 0)
            {
                _enter = Stopwatch.GetTimestamp();
            }
            Level ++;
        }

        public void Exit()
        {
            Level--;
            if (Level == 0)
            {
                Sessions ++;
                long elapsed = Stopwatch.GetTimestamp() - _enter;
                TotalTicks += elapsed;
                if (elapsed > MaximumTicks)
                {
                    MaximumTicks = elapsed;
                }
                int index = 0;
                // Picks the first bound above the elapsed time. An elapsed time of 5 ms passes the
                // 0.1 ms and 1 ms bounds and stops at 10 ms, giving bucket 2; 100 ms or more lands
                // in bucket 4.
                while (index < 4)
                {
                    if (Slot[index] > elapsed)
                    {
                        break;
                    }
                    index++;
                }
                Slots[index] ++;
            }
        }

        public IDisposable Measure()
        {
            return Measurer.Get(this);
        }

        public static Profile Get(string name)
        {
            Profile profile;
            if (Profiles.TryGetValue(name, out profile))
            {
                return profile;
            }
            profile = new Profile(name);
            Profiles.Add(name, profile);
            return profile;
        }

        public static void Dump()
        {
            Dump(false);
        }

        public static void DumpAndReset()
        {
            Dump(true);
        }



        internal static void Dump(bool Reset)
        {
            DrunkGame.Instance.LoggerClient.Log("{Profiles}");
            DrunkGame.Instance.LoggerClient.Log("NAME     MED/SESSION     SESSIONS      MAX.TIME");
            DrunkGame.Instance.LoggerClient.Log("--------------------------------------------------");
            double frequency = Stopwatch.Frequency;
            foreach (Profile profile in Profiles.Values)
            {
                // Max with 1 avoids dividing by zero for a profile that has never finished a
                // session.
                DrunkGame.Instance.LoggerClient.Log(string.Format("{0,-14}{1,8:#.000}ms {2,12} {3,10:#.000}ms", profile.Name, (1000.0 * profile.TotalTicks) / frequency / Math.Max(profile.Sessions, 1), profile.Sessions, (1000.0 * profile.MaximumTicks) / frequency));
                DrunkGame.Instance.LoggerClient.Log(string.Format("{0,11}{1,11}{2,11}{3,11}{4,11}", profile.Slots[0], profile.Slots[1], profile.Slots[2], profile.Slots[3], profile.Slots[4]));
                if (Reset)
                {
                    profile.Reset();
                }
            }
            DrunkGame.Instance.LoggerClient.Log("--- Press F6 to dump and reset the profiler stats -------------------------------");
        }

        internal sealed partial class Measurer : IDisposable
        {
            private Measurer next;
            private Profile profile;

            private Measurer()
            {
            }

            private Measurer(Profile profile)
            {
                this.profile = profile;
                profile.Enter();
            }

            private static Measurer pool = new Measurer();

            public void Dispose()
            {
                // Clearing profile makes a second Dispose do nothing, so Exit runs only once per
                // Measurer. The object is then pushed onto the pool through next.
                if (profile != null)
                {
                    profile.Exit();
                    profile = null;
                    next = pool;
                    pool = this;
                }
            }

            ~Measurer()
            {
            }
        }
    }
}
