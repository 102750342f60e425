// Stand-in for XNA 3.1: gamer services as an unpaid trial with nobody signed in.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : IGameComponent
    {
        public GamerServicesComponent(Game game) { }
        public void Initialize() { }
    }

    public static class Guide
    {
        // Only a test sets it false; Game.Run leaves it alone.
        public static bool SimulateTrialMode = true;
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        public static bool IsVisible { get { return false; } }
        public static void ShowMarketplace(PlayerIndex player) { }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; private set; }
    }

    public class SignedInGamer : Gamer
    {
        SignedInGamer() { }
        public bool IsSignedInToLive { get; private set; }
        public GamerPrivileges Privileges { get; private set; }
        public PlayerIndex PlayerIndex { get; private set; }
    }

    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public abstract class Gamer
    {
        static SignedInGamerCollection signedIn = new SignedInGamerCollection();
        public static SignedInGamerCollection SignedInGamers { get { return signedIn; } }
    }
}

// The game only imports these namespaces, so each holds one type for the name to exist.
namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer
    {
        StorageContainer() { }
    }
}

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession
    {
        NetworkSession() { }
    }
}

namespace Microsoft.Xna.Framework.Design
{
    public class Vector3Converter
    {
        Vector3Converter() { }
    }
}
