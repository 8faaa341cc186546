/*
 * Keeps process-wide static state for DLC version checks: the local version list and a
 * first-hash-check flag, both settable, which Reset empties and clears.
 */
using UnityEngine;
using static SolteDor.VCDownloadUtility;

/// <summary>
/// DLCバージョンリストのデータを管理するクラス.
/// </summary>
public class DlcVersionListData
{
    /// <summary>ローカルのバージョンリストデータ.</summary>
    private static VCDownloadApiHandler.DlcVersionList localDlcVersionList = new VCDownloadApiHandler.DlcVersionList();
    /// <summary>ローカルのバージョンリストデータ.</summary>
    public static VCDownloadApiHandler.DlcVersionList LocalDlcVersionList
    {
        get { return localDlcVersionList; }
        set { localDlcVersionList = value; }
    }
    /// <summary>ハッシュチェックを初めてやる際のチェック用.</summary>
    private static bool isFirstHashCheck = false;
    /// <summary>ハッシュチェックを初めてやる際のチェック用.</summary>
    public static bool IsFirstHashCheck
    {
        get { return isFirstHashCheck; }
        set { isFirstHashCheck = value; }
    }
    /// <summary>
    /// バージョンリストのリセット.
    /// </summary>
    public static void Reset()
    {
        // Clearing in place, rather than replacing the instance, also empties the list for any
        // code still holding a reference to it.
        localDlcVersionList.Clear();
        isFirstHashCheck = false;
    }
}
