namespace DrunkLib.Core
{
    public partial class Profile
    {
        internal sealed partial class Measurer
        {
            /// <summary>
            /// Takes a measurer from the pool that Dispose pushes onto, or makes one, and enters
            /// the profile. The pool always ends in the empty measurer it started with.
            /// </summary>
            internal static Measurer Get(Profile profile)
            {
                if (pool.next == null)
                    return new Measurer(profile);
                Measurer measurer = pool;
                pool = measurer.next;
                measurer.next = null;
                measurer.profile = profile;
                profile.Enter();
                return measurer;
            }
        }
    }
}
