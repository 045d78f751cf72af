// Stand-in for the Unity engine's networking and addressable assets: one local host, where the
// server is active, and assets loaded by the paths the mod names.
namespace UnityEngine.Networking
{
    public class NetworkIdentity : Component
    {
        public bool localPlayerAuthority;
    }

    public static class NetworkServer
    {
        public static bool active { get { return true; } }

        // Nothing to send: the object is already in the one local scene.
        public static void Spawn(GameObject obj)
        {
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            return new AsyncOperationHandle<T>(Resources.Track(RoR2.StockAssets.Load((string)key) as T));
        }
    }

    public struct AsyncOperationHandle<T>
    {
        private readonly T result;
        internal AsyncOperationHandle(T result) { this.result = result; }
        public T WaitForCompletion() { return this.result; }
    }
}
