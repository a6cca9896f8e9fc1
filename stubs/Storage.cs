// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage, which MonoGame lacks: the one storage
// device is the folder SavedGames in the user's home folder, and each container a folder in it.
#region Using System
using System;
using System.IO;
#endregion

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The storage device; it is always connected.
    /// </summary>
    public class StorageDevice
    {
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }

    /// <summary>
    /// A folder SavedGames/titleName in the home folder, created when missing.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        public string Path { get; private set; }

        public StorageContainer(string titleName)
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify);
            Path = System.IO.Path.Combine(home, "SavedGames", titleName);
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// Files are written straight to the folder, so there is nothing to commit.
        /// </summary>
        public void Dispose() { }
    }
}
