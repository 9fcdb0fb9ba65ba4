namespace DrunkLib.Network
{
    /// <summary>
    /// Result of a storage or network call: whether it succeeded, and why not.
    /// </summary>
    public class NetworkManagerResult
    {
        public enum NetworkManagerError
        {
            Success,
            NoStorageDevice,
            NoProgress,
            FileNotFound
        }

        public NetworkManagerResult(bool result, NetworkManagerError error)
        {
            Result = result;
            Error = error;
        }

        public bool Result { get; private set; }

        public NetworkManagerError Error { get; private set; }
    }
}
