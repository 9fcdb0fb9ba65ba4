using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using DrunkLib.Core;
using DrunkLib.Network;

namespace DrunkLib.Store
{
    /// <summary>
    /// Blocks on the Guide device selector for every save and load, so it must not be called from
    /// the draw loop.
    /// </summary>
    public class StorageManager
    {
        /// <summary>
        /// Serialized with XmlSerializer, so only public fields are written.
        /// </summary>
        [Serializable]
        public struct PlayerData
        {
            public string name;
            public Vector2 position;
        }

        private StorageDevice storageDevice;

        private string _playerSerializedDataFileName;
        private PlayerIndex _playerIndex;

        public StorageManager()
        {
            _playerSerializedDataFileName = "storage_manager_playerdata";
        }

        /// <summary>
        /// Name of the container that holds each player's progress.
        /// </summary>
        public const string ProgressContainerName = "DrunkGame";
        public const string ProgressFileName = "progress.xml";

        /// <summary>
        /// Gets the player's storage container through the Guide's device selector and adds it to
        /// the game's containers, which it hands back.
        /// </summary>
        public static NetworkManagerResult ShowSelector(PlayerIndex playerIdx, out Dictionary<PlayerIndex, StorageContainer> containers)
        {
            containers = DrunkGame.Instance.Container;
            IAsyncResult result = Guide.BeginShowStorageDeviceSelector(playerIdx, null, null);
            StorageDevice device = Guide.EndShowStorageDeviceSelector(result);
            if (device == null)
                return new NetworkManagerResult(false, NetworkManagerResult.NetworkManagerError.NoStorageDevice);
            containers[playerIdx] = device.OpenContainer(ProgressContainerName);
            return new NetworkManagerResult(true, NetworkManagerResult.NetworkManagerError.Success);
        }

        /// <summary>
        /// Writes the player's progress into the container, then closes it.
        /// </summary>
        public static NetworkManagerResult Save(PlayerIndex playerIdx, StorageContainer container)
        {
            PlayerGameProgress progress;
            if (!DrunkGame.Instance.Progress.TryGetValue(playerIdx, out progress))
            {
                container.Dispose();
                return new NetworkManagerResult(false, NetworkManagerResult.NetworkManagerError.NoProgress);
            }
            progress.SerializeXML(Path.Combine(container.Path, ProgressFileName));
            container.Dispose();
            return new NetworkManagerResult(true, NetworkManagerResult.NetworkManagerError.Success);
        }

        /// <summary>
        /// Reads the player's progress back from the container into the game's progress, then
        /// closes it.
        /// </summary>
        public static NetworkManagerResult Load(PlayerIndex playerIdx, StorageContainer container)
        {
            string file = Path.Combine(container.Path, ProgressFileName);
            if (!File.Exists(file))
            {
                container.Dispose();
                return new NetworkManagerResult(false, NetworkManagerResult.NetworkManagerError.FileNotFound);
            }
            DrunkGame.Instance.Progress[playerIdx] = new PlayerGameProgress(playerIdx).DeserializeXML(file);
            container.Dispose();
            return new NetworkManagerResult(true, NetworkManagerResult.NetworkManagerError.Success);
        }

        #region Properties

        private string playerSerializedDataFileName()
        {
            return _playerSerializedDataFileName;
        }

        private void playerSerializedDataFileName(string val)
        {
            _playerSerializedDataFileName = val;
        }

        private PlayerIndex playerIndex()
        {
            return _playerIndex;
        }

        private void playerIndex(PlayerIndex val)
        {
            _playerIndex = val;
        }

        #endregion


        public void SaveData(string containerName, PlayerIndex playerIdx,
                                     PlayerData playerData)
        {
            IAsyncResult result = Guide.BeginShowStorageDeviceSelector(playerIdx, null, null);
            storageDevice = Guide.EndShowStorageDeviceSelector(result);
            // No device when the selector was cancelled: nothing is saved.
            if (storageDevice == null)
                return;

            using StorageContainer container = storageDevice.OpenContainer(containerName);

            string filename = Path.Combine(container.Path,
                  playerSerializedDataFileName() + ".sav");

            // FileMode.Create truncates any existing save. The stream and the container are
            // closed even if serialization throws.
            using FileStream stream = File.Open(filename, FileMode.Create);

            XmlSerializer serializer = new XmlSerializer(typeof(PlayerData));
            serializer.Serialize(stream, playerData);
            stream.Close();
            container.Dispose();
        }

        public PlayerData LoadData(string containerName,
                                                PlayerIndex playerIdx, string fileName)
        {
            PlayerData playerData = new PlayerData();
            /*Query the user to select a valid storage device */
            IAsyncResult result =
                   Guide.BeginShowStorageDeviceSelector(playerIdx, null, null);
            storageDevice = Guide.EndShowStorageDeviceSelector(result);
            // No device when the selector was cancelled: the empty structure, as for no file.
            if (storageDevice == null)
                return playerData;

            // Closed on every return, and if reading throws.
            using StorageContainer container = storageDevice.OpenContainer(containerName);

            // The caller supplies the file name here, while SaveData always uses the fixed name,
            // so loading a save requires passing that same name.
            string filename = Path.Combine(container.Path,
                                      fileName + ".sav"); 
            // check to see if the save file exists
            if (!File.Exists(filename))
                // if the file doesn't exist, just return an empty structure
                return playerData;

            // Open the file.
            using FileStream stream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);

            // read from the saved file and convert the data into a new
            // PlayerData structure to store the data
            XmlSerializer serializer = new XmlSerializer(typeof(PlayerData));
            playerData = (PlayerData)serializer.Deserialize(stream);
            stream.Close();
            container.Dispose();
            return playerData;
        }
    }

}
