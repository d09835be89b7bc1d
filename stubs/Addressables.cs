// Stand-in for Unity Addressables: an address names an asset file shipped beside the program (from src/),
// read a frame later into a new instance as Unity's serializer fills it. An unknown address fails.
using System;
using System.IO;
using System.Text.Json.Nodes;
using Cysharp.Threading.Tasks;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => new(Load<T>((string)key));

        static async UniTask<T> Load<T>(string address)
        {
            await UniTask.Yield();
            var asset = ScriptableObject.CreateInstance(typeof(T));
            asset.name = Path.GetFileNameWithoutExtension(address);
            Serializer.Populate(asset, JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, address))).AsObject());
            return (T)(object)asset;
        }
    }

    public readonly struct AsyncOperationHandle<T>
    {
        readonly UniTask<T> task;
        internal AsyncOperationHandle(UniTask<T> task) => this.task = task;
        public UniTask<T> ToUniTask() => task;
    }
}
