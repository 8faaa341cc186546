using SolteDor;

/// <summary>
/// キーチェーンを扱うクラス
/// </summary>
public static class KeyChainHelper {
	/// <summary>
	/// The same key name must be used for saving and reading the UID.
	/// </summary>
	private const string UidKeyName = "KEYCHAIN_DLAP_UID";

	/// <summary>
	/// 指定したIDからキーチェーンに情報を保存する
	/// </summary>
	private static void SaveKeyValue(string value, string key) {
	}

	/// <summary>
	/// 指定したIDからキーチェーンの情報を取得する
	/// </summary>

	private static string GetKeyChainValue(string key) {
		string iosValue = null;
		return iosValue;
	}

	/// <summary>
	/// DLAPIDをキーチェーンに保存する
	/// </summary>
	public static void SaveDlapUid() {
		SaveKeyValue(VCPermanentData.GetData(VCPermanentData.KEY.UID), UidKeyName);
	}

	/// <summary>
	/// キーチェーンからdlapidを取得する
	/// </summary>
	public static string GetKeyChainUid() {
		return GetKeyChainValue(UidKeyName);
	}
}
