/*
 * Persists a selected set of preference values as one JSON file under the persistent data path,
 * optionally encrypted as a whole string. Every write loads or builds a string-keyed dictionary,
 * sets entries, serializes it with MiniJSON, encodes when required and overwrites the file through
 * GetFilePath, which also creates the folder. Load reverses this and returns null when the file is
 * missing or unparsable, so callers start from a fresh dictionary. SaveFirst and RemakeJsonFIle
 * always encrypt and always store the four identity values, and DeleteUidSave writes a loaded
 * dictionary back into permanent data.
 */
using System.Collections.Generic;
using System.IO;
using SolteDor;
using SolteDor.Core;

/// <summary>
/// 自前のPrefsを作成時にファイルにセーブする時の仕様.
/// </summary>
public static class PrefsSaveJsonData
{
    /// <summary>プレファレンスのちゃんとしたやつをひとまとめにしたJsonファイルが入っているディレクトリの名前.</summary>
    public const string DIRECTORY_NAME = "Data";
    /// <summary>セーブ向けに整理されたプレファレンスセーブファイルの名前.</summary>
    public const string SAVE_PREFS_FILE_NAME = "rsp";
    /// <summary>
    /// ディレクトリを探して指定のファイル名のフルパスを取得する.
    /// </summary>
    /// <param name="fileName">ファイル名.</param>
    /// <returns>フルパス.</returns>
    private static string GetFilePath(string fileName, string saveDirectry = null)
    {
        // Example: fileName "rsp" with saveDirectry "sub" gives <persistent data
        // path>/Data/sub/rsp; without a subfolder it is <persistent data path>/Data/rsp.
        string saveDirectoryPath = DIRECTORY_NAME;
        if (!string.IsNullOrEmpty(saveDirectry))
        {
            saveDirectoryPath += "/" + saveDirectry;
        }

        string directoryPath = VCPlugin.GetPersistentDataPath() + "/" + saveDirectoryPath;
        // Because the folder is created here, every save and load call makes sure it exists, even
        // a Load for a file that is absent.
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
        string path = directoryPath + "/" + fileName;
        if (string.IsNullOrEmpty(saveDirectry))
        {
            path = directoryPath + "/" + fileName + string.Empty;
        }

        return path;
    }
    /// <summary>
    /// jsonファイルにデータを上書きして保存する.
    /// </summary>
    /// <param name="key">prametersのキー.</param>
    /// <param name="value">paramatersのバリュー.</param>
    /// <param name="fileName">保存するファイル名.</param>
    /// <param name="encodeFlag">暗号化するか.</param>
    /// <param name="prefsFlag">プレファレンスも残しておくかのフラグ.</param>
    public static void Save(string key, object value, string fileName, bool encodeFlag = false, bool prefsFlag = false, string saveDirectry = null)
    {
        // The file is read before the key check, so the read happens even when the key is then
        // rejected; the same encodeFlag drives both decoding here and encoding below, so a file
        // must be read and written with matching flags.
        Dictionary<string, object> loadFileDic = Load(fileName, encodeFlag, saveDirectry);
        // Only keys listed in PrefsDataKey.SavePrefsKeyList are stored; any other key returns
        // without touching the file.
        if (!PrefsDataKey.SavePrefsKeyList.Contains(key))
        {
            return;
        }

        // Load returns null for a missing or unparsable file, so in either case the file is
        // rewritten holding only this key and, with prefsFlag, the four identity values.
        if (loadFileDic == null)
        {
            loadFileDic = new Dictionary<string, object>();
        }

        loadFileDic[key] = value;

        // With prefsFlag the identity values are copied from permanent data on each save, not
        // taken from the loaded file; appending string.Empty turns each KEY member into the string
        // used as its dictionary key.
        if (prefsFlag)
        {
            //以下4つはセーブデータから飛ばないようにする
            loadFileDic[VCPermanentData.KEY.UID + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.UID);
            loadFileDic[VCPermanentData.KEY.INSTALL_TOKEN + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
            loadFileDic[VCPermanentData.KEY.PRIVATE_CODE + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.PRIVATE_CODE);
            loadFileDic[VCPermanentData.KEY.AES_KEY + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY);
        }

        //セーブする
        var saveData = MiniJSON.Json.Serialize(loadFileDic);
        if (encodeFlag)
        {
            saveData = EncryptUtility.Encode(saveData);
        }
        //書き込む
        string path = GetFilePath(fileName, saveDirectry);
        // WriteAllText replaces the whole file with the serialized dictionary.
        File.WriteAllText(path, saveData);
    }
    /// <summary>
    /// Json_save向けのSaveメソッド.
    /// </summary>
    /// <param name="key">キー.</param>
    /// <param name="value">値.</param>
    /// <param name="fileName">ファイル名.</param>
    /// <param name="loadDic">ロードしたDic.</param>
    /// <returns>ロードしたDic.</returns>
    public static Dictionary<string, object> Save(string key, object value, string fileName, Dictionary<string, object> loadFileDic, string saveDirectry = null)
    {
        // Unlike the other overload this one neither checks the key list nor encrypts, and it
        // edits the caller's dictionary; returning it lets a caller chain several saves without
        // reloading the file between them.
        if (loadFileDic == null)
        {
            loadFileDic = new Dictionary<string, object>();
        }
        loadFileDic[key] = value;

        //セーブする
        var saveData = MiniJSON.Json.Serialize(loadFileDic);
        //書き込む
        string path = GetFilePath(fileName, saveDirectry);
        File.WriteAllText(path, saveData);

        return loadFileDic;
    }
    /// <summary>セーブしておくプレファレンスのキー達.</summary>
    public readonly static List<string> SavePrefsKeyList = new List<string>
    {
        "POLICY_VERSION",
        "BULK_DOWNLOAD_DATA",
        "SUBSCRIPTION_MONTH_CHECK",
        "FIRST_PURCHASED_FLAG",
        "FIRST_PURCHASED_SUBSCRIBE_FLAG",
        "RESUME_STORY_ID",
        "RESUME_TITLE_ID",
        "RESUME_SCENARIO_ID",
        "CHAT_STORY_SCENARIO_ID",
        "CHAT_STORY_COMMENT_COUNT",
        "MYROOM_ENTRANCE_POPUP_FLAG_{0}",
        "READING_STORY_FLAG",
        "ENDOFBREAK_FIRST_NOTICE_FLAG",
        "PREFS_SAVE_JSON_FILE_REMAKE_FLAG",
        "PROFILE_BIRTHDAY_FLAG"
    };
    /// <summary>
    /// jsonファイルに初回起動の時に保存する（override）.
    /// </summary>
    public static void SaveFirst(string fileName)
    {
        // The file is always read with decoding here, matching the always-encrypted write below.
        Dictionary<string, object> loadFileDic = Load(fileName, true);
        if (loadFileDic == null)
        {
            loadFileDic = new Dictionary<string, object>();
        }

        // Each of these five entries is copied from permanent data only when that check passes;
        // otherwise any value already in the loaded file is kept.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION"))
        {
            loadFileDic["POLICY_VERSION"] = VCPermanentData.GetData("POLICY_VERSION");
        }

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_FLAG"))
        {
            loadFileDic["FIRST_PURCHASED_FLAG"] = VCPermanentData.GetData("FIRST_PURCHASED_FLAG");
        }

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_SUBSCRIBE_FLAG"))
        {
            loadFileDic["FIRST_PURCHASED_SUBSCRIBE_FLAG"] = VCPermanentData.GetData("FIRST_PURCHASED_SUBSCRIBE_FLAG");
        }

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("SUBSCRIPTION_MONTH_CHECK"))
        {
            loadFileDic["SUBSCRIPTION_MONTH_CHECK"] = VCPermanentData.GetData("SUBSCRIPTION_MONTH_CHECK");
        }

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("BULK_DOWNLOAD_DATA"))
        {
            loadFileDic["BULK_DOWNLOAD_DATA"] = VCPermanentData.GetData("BULK_DOWNLOAD_DATA");
        }

        //以下4つはセーブデータから飛ばないようにする
        loadFileDic[VCPermanentData.KEY.UID + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.UID);
        loadFileDic[VCPermanentData.KEY.INSTALL_TOKEN + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
        loadFileDic[VCPermanentData.KEY.PRIVATE_CODE + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.PRIVATE_CODE);
        loadFileDic[VCPermanentData.KEY.AES_KEY + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY);

        //セーブする
        var saveData = MiniJSON.Json.Serialize(loadFileDic);
        saveData = EncryptUtility.Encode(saveData);

        //書き込む
        string path = GetFilePath(fileName);
        // No subfolder is passed, so this always writes to the root Data folder.
        File.WriteAllText(path, saveData);
    }
    /// <summary>
    /// jsonファイルを読み込んで、引数で指定したデータを返す.
    /// </summary>
    /// <param name="fileName">Save names.</param>
    /// <param name="decodeFlag">デコードするかどうか.</param>
    /// <returns>Dictionary.</returns>
    public static Dictionary<string, object> Load(string fileName, bool decodeFlag = false, string saveDirectry = null)
    {
        string path = GetFilePath(fileName, saveDirectry);
        Dictionary<string, object> saveDic = new Dictionary<string, object>();
        //ファイルが存在しない場合はエラー防止のため止める 
        if (!File.Exists(path))
        {
            return null;
        }
        string saveData = File.ReadAllText(path);
        // Decoding runs outside the try block, so an exception from Decode reaches the caller
        // while a parse failure becomes null.
        if (decodeFlag)
        {
            saveData = EncryptUtility.Decode(saveData);
        }
        // A parsed value that is not a JSON object makes the as-cast yield null, the same result
        // as a parse exception.
        try
        {
            //Dictionaryに戻す
            saveDic = (MiniJSON.Json.Deserialize(saveData) as Dictionary<string, object>);
        }
        catch (System.Exception)
        {
            saveDic = null;
        }
        return saveDic;
    }
    /// <summary>
    /// uidの部分は削除の際にセーブしない.
    /// </summary>
    /// <param name="dic">.</param>
    public static void DeleteUidSave(Dictionary<string, object> dic)
    {
        // Precondition: dic holds all four identity keys with non-null values, else the indexer or
        // ToString throws before any other entry is written. These four go through
        // VCPermanentDataCore.SetData, while the rest use VCPermanentData.SetData.
        VCPermanentDataCore.SetData(VCPermanentData.KEY.UID, dic[VCPermanentData.KEY.UID + string.Empty].ToString());
        VCPermanentDataCore.SetData(VCPermanentData.KEY.AES_KEY, dic[VCPermanentData.KEY.AES_KEY + string.Empty].ToString());
        VCPermanentDataCore.SetData(VCPermanentData.KEY.INSTALL_TOKEN, dic[VCPermanentData.KEY.INSTALL_TOKEN + string.Empty].ToString());
        VCPermanentDataCore.SetData(VCPermanentData.KEY.PRIVATE_CODE, dic[VCPermanentData.KEY.PRIVATE_CODE + string.Empty].ToString());

        // Every remaining value is stored as its ToString text, so a null value throws here.
        foreach (var pair in dic)
        {
            //次に作ったJSONと同じ内容しか入っていないはずだから、この部分は処理せずスルー
            if (pair.Key == VCPermanentData.KEY.UID + string.Empty
             || pair.Key == VCPermanentData.KEY.AES_KEY + string.Empty
             || pair.Key == VCPermanentData.KEY.INSTALL_TOKEN + string.Empty
             || pair.Key == VCPermanentData.KEY.PRIVATE_CODE + string.Empty)
            {
                continue;
            }

            VCPermanentData.SetData(pair.Key, pair.Value.ToString());
        }
    }
    /// <summary>
    /// json構成を作り直す為に読み直しつつデータをセーブする.
    /// </summary>
    /// <param name="filename">.</param>
    /// <param name="dic">.</param>
    public static void RemakeJsonFIle(string fileName, Dictionary<string, object> dic)
    {
        // A new dictionary is built rather than the passed one edited, so only listed keys
        // survive. Example: {"POLICY_VERSION": 3, "OLD_KEY": "x"} becomes {"POLICY_VERSION": "3"}
        // plus the four identity entries.
        IDictionary<string, object> newLoadFileDic = new Dictionary<string, object>();

        foreach (var pair in dic)
        {
            //新ディクショナリにはプレファレンス内容を反映させる（過去のjsonに肥大したデータもあるため・整理としても）
            if (PrefsDataKey.SavePrefsKeyList.Contains(pair.Key))
            {
                // Values are stored as strings, with null kept as an empty string instead of being
                // dropped.
                newLoadFileDic[pair.Key] = pair.Value == null ? string.Empty : pair.Value.ToString();
            }
        }

        //以下4つはセーブデータから飛ばないようにする
        newLoadFileDic[VCPermanentData.KEY.UID + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.UID);
        newLoadFileDic[VCPermanentData.KEY.INSTALL_TOKEN + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
        newLoadFileDic[VCPermanentData.KEY.PRIVATE_CODE + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.PRIVATE_CODE);
        newLoadFileDic[VCPermanentData.KEY.AES_KEY + string.Empty] = VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY);

        //セーブする
        var saveData = MiniJSON.Json.Serialize(newLoadFileDic);
        // The rebuilt file is always encrypted and always goes to the root Data folder, since no
        // subfolder is passed to GetFilePath.
        saveData = EncryptUtility.Encode(saveData);

        //書き込む
        string path = GetFilePath(fileName);
        File.WriteAllText(path, saveData);
    }
}
