// Stand-in for XNA's Microsoft.Xna.Framework.Storage: one storage device backed by a folder on
// disk. The folder is the XNA_STORAGE_ROOT environment setting, or by default "DrunkLibStorage"
// under the user's local data folder; each player has a sub-folder, each container a folder in it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        readonly PlayerIndex player;

        internal StorageDevice(PlayerIndex player)
        {
            this.player = player;
        }

        public static string RootPath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
                return string.IsNullOrEmpty(root)
                    ? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DrunkLibStorage")
                    : root;
            }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(RootPath, player.ToString(), titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
