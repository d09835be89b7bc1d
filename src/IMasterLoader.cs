using Cysharp.Threading.Tasks;

/// <summary>
/// マスターを読み込む
/// </summary>
public interface IMasterLoader<T>
{
    UniTask<T> LoadAsync();
}
