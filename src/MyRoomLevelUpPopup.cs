/*
 * Shows the My Room level-up popup in one of two layouts, chosen in Start by a persistent
 * "MYROOM_FIRST_FLAG" entry. The normal layout shows the character, the new level and the
 * categories unlocked by the level-up, then plays the level-up effect followed by the contents
 * animation. The first-time layout deletes the flag so it is shown only once, and swaps in
 * alternative text, a texture and a label position. Both layouts read the character, level and
 * release lists from MyRoomDao.
 */
using UnityEngine;

/// <summary>
///  マイルーム レベルアップポップアップの管理
/// </summary>
public class MyRoomLevelUpPopup : MonoBehaviour
{
	#region Bind

	[SerializeField]
	private Transform mItemGrid;
	[SerializeField]
	private GameObject mItemBase;

    [SerializeField]
    private MyRoomLevelUpEffectController    _effectController;
    [SerializeField]
    private MyRoomLevelUpEffectController    _effectControllerEn;
    [SerializeField]
    private Animation _contntsAnimation;

    private Transform scrollPanel;
    #endregion

    #region Initialize

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
	{
		scrollPanel = transform.Find("Panel");
	}
    private void Start()
    {
        // The normal layout is used when the persistent check fails or the stored value is not
        // "1". Only a stored "1" selects the first-time layout.
        if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_FIRST_FLAG") ||
            SolteDor.VCPermanentData.GetData("MYROOM_FIRST_FLAG") != "1")
        {
            // ポップアップ情報セット
            SetLayout();
            // エフェクト開始とその後のアニメーション
            _effectControllerEn.PlayLevelUpEffect(() =>
            {
                _contntsAnimation.Play("MyRoomLevelUpEffect_Contents");
            });
        }
        else
        {
            // ポップアップ情報セット
            SetLayoutFirst();
        }
    }
    #endregion

    /// <summary>
    /// レイアウトセット
    /// </summary>
    public void SetLayout()
	{
		int charaId = MyRoomDao.CharaId;
        MCharaDto dto = MasterDao.MCharaDao.GetDto(charaId);
        // When the character record is missing, nothing in the popup is filled in. The effect is
        // still played by Start.
        if (dto == null) { return; }

		scrollPanel.Find("LevelUpInfo/CharaLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomLevelUpCharaLabel, dto.Name);
		scrollPanel.Find("LevelUpInfo/LevelLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomBoldLabel, MyRoomDao.Level.ToString());
		scrollPanel.Find("LevelUpInfo/Label").GetComponent<UILabel>().text = Message.MyRoomLevelUpLabel;

		// レベルアップで解放されたカテゴリリストが存在していたら表示する
		if(MyRoomDao.ReleaseCategoryList.Count > 0)
		{
			// カテゴリ名表示
			int cnt = 0;
			foreach (string data in MyRoomDao.ReleaseCategoryList)
			{
				// Each category gets a row whose name is its index.
				CreateItem(cnt, data);
				cnt++;
			}

			// The template is moved out of the grid and hidden so that Reposition lays out only
			// the cloned rows.
			mItemBase.transform.parent = transform;
			mItemBase.SetActive(false);
			mItemGrid.GetComponent<UIGrid>().Reposition();

            // レベルアップでストーリーが解放されたらマイルーム吹き出しを表示対象外とする（FOLLOW100164）
            GameObject.Find("UIRoot/MainCamera/ScrollPanel/HistoryPopIcon").gameObject.SetActive(false);
            // The history icon is hidden first and shown again only when a story was unlocked,
            // that is when ReleaseGstoryId is not 0.
            if(MyRoomDao.ReleaseGstoryId != 0)
            {
                GameObject.Find("UIRoot/MainCamera/ScrollPanel/HistoryPopIcon").gameObject.SetActive(true);
            }

			// UI表示設定
			scrollPanel.Find("Item/GetLabel").GetComponent<UILabel>().text = Message.MyRoomLevelUpItemLabel;
			scrollPanel.Find("Item/NoLabel").gameObject.SetActive(false);
			scrollPanel.Find("Item/GetLabel").gameObject.SetActive(true);
			mItemGrid.gameObject.SetActive(true);

			return;
		}
		// レベルアップで解放されたカテゴリリストが存在してなかったら表示しない
		if(MyRoomDao.ReleaseCategoryList.Count == 0)
		{
			// 解放カテゴリ
			scrollPanel.Find("Item/NoLabel").GetComponent<UILabel>().text = Message.MyRoomLevelUpNoItemLabel;
			scrollPanel.Find("Item/NoLabel").gameObject.SetActive(true);
			scrollPanel.Find("Item/GetLabel").gameObject.SetActive(false);
			mItemGrid.gameObject.SetActive(false);

			return;
		}
	}

	/// <summary>
	/// アイテムのインスタンスを作成
	/// </summary>
	/// <param name="index">表示順</param>
	/// <param name="data">カテゴリ名</param>
	private void CreateItem (int index, string data)
	{
		GameObject obj = Instantiate<GameObject>(mItemBase, mItemGrid);

		// Names are zero-padded, so index 3 becomes "03" and the names sort alphabetically in the
		// same order as the list.
		obj.name = index.ToString("D2");
		obj.transform.Find("Label").GetComponent<UILabel>().text = data;
	}

    /// <summary>
    /// レイアウトセット　一度しかUIを表示しないように
    /// </summary>
    public void SetLayoutFirst()
    {
        // Deleting the flag makes Start choose the normal layout on every later level-up.
        SolteDor.VCPermanentData.Delete("MYROOM_FIRST_FLAG");
        transform.Find("LevelUpFirst").gameObject.SetActive(true);
        
        // キャラアイコン表示
        int charaId = MyRoomDao.CharaId;
        MCharaDto dto = MasterDao.MCharaDao.GetDto(charaId);
        if (dto == null) { return; }
        // This looks up the character record again rather than reusing dto.
        scrollPanel.Find("LevelUpInfo/CharaLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomLevelUpFirstCharaLabel, MasterDao.MCharaDao.GetDto(charaId).Name);
        // キャラとレベル
        scrollPanel.Find("LevelUpInfo/LevelLabel").transform.localPosition = new Vector3(100f,6f,0f);
        scrollPanel.Find("LevelUpInfo/LevelLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomBoldLabel, MyRoomDao.Level.ToString());
        // テキスト
        scrollPanel.Find("LevelUpInfo/Label").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
        scrollPanel.Find("LevelUpInfo/Label").GetComponent<UILabel>().text = Message.MyRoomLevelUpFirstLabel;
        // FirstTexture
        scrollPanel.Find("FirstTexture").gameObject.SetActive(true);
        
        // けしてしまう
        scrollPanel.Find("Item").gameObject.SetActive(false);
        mItemGrid.gameObject.SetActive(false);

        // Ensures the panel is visible, since this layout plays no effect or contents animation.
        scrollPanel.gameObject.SetActive(true);
        
    }

	/// <summary>
	/// 閉じるボタンクリックイベント
	/// </summary>
	public void OnCloseButton()
	{
		// Closes the popup on top of CommonPopupManager's stack.
		CommonPopupManager.ClosePopup();
	}
}
