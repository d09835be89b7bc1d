using System.Collections.Generic;

/// <summary>
/// マスターのデータ一覧を持つ
/// </summary>
public interface IMasterContainer<TData>
{
    List<TData> Datas { get; }
}
