using UnityEngine;

/// <summary>
/// 各バナーのInterface的なクラス.
/// </summary>
public abstract class IHomeBanner : MonoBehaviour
{
    /// <summary>
    /// レイアウトマスター.
    /// </summary>
    public MHomeLayoutDto _homeLayoutDto = null;

    /// <summary>
    /// マスターデータを設定.
    /// </summary>
    public void SetLayoutData(MHomeLayoutDto homeLayoutDto)
    {
        // Overwrites any earlier layout; null is stored as given.
        _homeLayoutDto = homeLayoutDto;
    }
}
