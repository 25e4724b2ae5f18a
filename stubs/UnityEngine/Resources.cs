// Engine stand-in: a plain replacement for UnityEngine.Resources. No part of the game.
namespace UnityEngine
{
    public static class Resources
    {
        // The stand-in holds no asset memory of its own, so there is nothing to unload; the operation completes on a later frame.
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(null);
    }
}
