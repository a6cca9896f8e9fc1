// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices: Xbox sign-in, the marketplace and
// the Guide, which MonoGame lacks and this machine has no service for. One local profile is signed
// in on PlayerIndex.One, there is no Live, and the marketplace answers unpaid (trial mode).
#region Using System
using System;
using System.Threading.Tasks;
#endregion
#region Using XNA Framework
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Stands in for the component that pumps the gamer services; there is nothing to pump here.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    /// <summary>
    /// What a profile may do. Without Live nothing can be bought.
    /// </summary>
    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    /// <summary>
    /// The local profile signed in on a controller; it is not signed in to Live.
    /// </summary>
    public class SignedInGamer
    {
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    /// <summary>
    /// The profiles signed in on each controller, looked up by PlayerIndex.
    /// </summary>
    public class SignedInGamerCollection
    {
        private readonly SignedInGamer localGamer = new SignedInGamer();

        /// <summary>
        /// The one local profile sits on PlayerIndex.One; every other controller has none.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return index == PlayerIndex.One ? localGamer : null; }
        }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    /// <summary>
    /// The system Guide: trial state, the marketplace and the storage device selector.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// The marketplace stand-in answers unpaid, so this starts true; only a test may change it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// There is no marketplace here, so nothing is sold.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player) { }

        /// <summary>
        /// Picks the one storage device at once and hands the result, carrying state, to callback.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            Task<StorageDevice> selection = new Task<StorageDevice>(s => new StorageDevice(), state);
            selection.RunSynchronously();
            if (callback != null) { callback(selection); }
            return selection;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }
}
