/*
 * Loads a master asset through Addressables, with the type name plus ".asset" as the key, e.g.
 * ItemMasters.asset.
 */
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;

public class AddressablesMasterLoader<T> : IMasterLoader<T>
    where T : MasterBase
{
    public async UniTask<T> LoadAsync()
    {
        return await Addressables
            .LoadAssetAsync<T>(typeof(T).Name + ".asset")
            .ToUniTask();
    }
}
