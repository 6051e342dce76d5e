using UnityEngine;
/// <summary>
/// 配置数据
/// </summary>
[CreateAssetMenu]
public class Config : ScriptableObject {
    /// <summary>
    /// Raw spreadsheet bytes; GameData opens them as a WorkBook.
    /// </summary>
    public byte[] ShopData;
}
