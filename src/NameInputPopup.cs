/*
 * Runs a name-entry popup: it fills in the localized UI text, offers a random sample name, checks
 * the entered last and first names, and posts them to the profile API before moving to the play
 * scene. The isRoll flag ties the steps together: OnPressOkButton sets it, the error popups and an
 * empty API reply clear it, and while it is set further OK presses are ignored. Names pass only if
 * they are 1 to 10 characters, contain none of the characters in PATTERN_SPECIAL, and use only
 * single-byte UTF-8 characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Text.RegularExpressions;

public class NameInputPopup : MonoBehaviour
 {
    #region Field
    [SerializeField]
    private UILabel firstName = null;
    [SerializeField]
    private UILabel lastName = null;
    [SerializeField]
    private UIInput firstNameInput = null;
    [SerializeField]
    private UIInput lastNameInput = null;
    [SerializeField]
    private GameObject ButtonOk = null;
    [SerializeField]
    private GameObject ButtonSample = null;
    [SerializeField]
    private UILabel NameTitleLabel = null;
    [SerializeField]
    private UILabel NameWarnLabel = null;
    [SerializeField]
    private UILabel NameFirstLabel = null;
    [SerializeField]
    private UILabel NameLastLabel = null;
    private bool isNameRegistSuccess = true;
    /// <summary>
    /// Text color given to both name labels in Start.
    /// </summary>
    private Color  NameTextColor = new Color( 255,255,255,1.0f);
    /// <summary>
    /// Filled lazily on the first sample-button press and reused afterwards.
    /// </summary>
    private List<string> sampleLastNameList;
    private List<string> sampleFirstNameList;

    #region 特殊文字無効化
    ///<summary> 禁則文字 </summary>
	private const string PATTERN_SPECIAL = @"[\\ \　\^\.\$\*\?\|\(\)\[\]\{\}\+\-,:;_\&\#\'\""]";
    #endregion

    /// <summary>
    /// 名前の最大文字数
    /// </summary>
    private uint  MAX_CHAR_CAPITAL;

    /// <summary>
    /// シャッフル中か
    /// </summary>
    private bool isRoll;
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    private int timeRoll;
    #endregion


    #region 初期化処理
    private void Awake()
    {
        NameTitleLabel.text = Message.NameTitle;
        NameFirstLabel.text = Message.FirstName;
        NameLastLabel.text = Message.LastName;
        NameWarnLabel.text = Message.NameWarn;
        // Assumes each button has a direct child named "Label" with a UILabel; Find returns null
        // otherwise and GetComponent then throws.
        ButtonOk.transform.Find("Label").GetComponent<UILabel>().text = Message.OK;
        ButtonSample.transform.Find("Label").GetComponent<UILabel>().text = Message.Randum;
    }

    void Start()
    {
        firstName.text = string.Empty;
        firstName.color = NameTextColor;
        lastName.text = string.Empty;
        lastName.color = NameTextColor;
        // Matches the MAX_CHAR_CAPITAL of 10 set in OnPressOkButton, so a typed name cannot exceed
        // the length checkName allows.
        firstNameInput.characterLimit = 10;
        lastNameInput.characterLimit = 10;
        firstNameInput.keyboardType =  UIInput.KeyboardType.EmailAddress;
        lastNameInput.keyboardType =  UIInput.KeyboardType.EmailAddress;
    }

    #endregion

    #region ローリング処理
    void Update()
    {
        rollControl();
    }

    private void rollControl()
    {
        if (!this.isRoll)
        {
            return;
        }
    }
    #endregion

    #region 名前入力ボタン

    public void OnPressOkButton()
    {
        // Ignores the press while a validation popup or the API request from an earlier press is
        // still pending.
        if (this.isRoll)
        {
            return;
        }

        // Blocks repeat presses while a popup or request is pending. The error popup callbacks
        // and an empty response clear it; the success path leaves it set so the name is not sent twice.
        this.isRoll = true;
        this.isNameRegistSuccess = true;
        // checkName compares against this field, so it must be set first; before this line it is 0
        // and every non-empty name would fail.
        this.MAX_CHAR_CAPITAL = 10;

        // The non-short-circuit & runs both checks, so both log messages are written even when the
        // first check fails. The last name is checked before the first name, so only the last-name
        // error shows if both are invalid.
        if (!(checkName(this.lastName.text)&checkNameWidth(this.lastName.text)))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.NameInputError ,() => {
                this.isRoll = false;
            }, 20, null, false, false, "[0e1438]");
        }
        else if(!(checkName(this.firstName.text)&checkNameWidth(this.firstName.text)) )
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.FirstNameInputError ,() => {
                this.isRoll = false;
            }, 20, null, false, false, "[0e1438]");
        }
        
        else
        {
            // DB更新
            // 西洋名 姓:苗字、名:名前
            UserDao.lastName = this.lastName.text;
            UserDao.firstName = this.firstName.text;

            Dictionary<string, object> sendDic = new Dictionary<string, object>
            {
                { "first_name",UserDao.FirstName },
                { "last_name",UserDao.LastName }
            };

            this.StartCoroutine(Using(sendDic));
        }
    }

    /// <summary>
    /// 名前の長さと禁則文字をチェックするメソッド
    /// </summary>
    /// <returns>The name available.</returns>
    /// <param name="name">Name.</param>
    public bool checkName(string name)
    {
        // The uint-versus-int comparison is done in long, so no overflow is possible. With the
        // limit at 10, "Gabrielle" (9) passes and an 11-character name fails.
        if ( name.Length == 0 || this.MAX_CHAR_CAPITAL < name.Length )
        {
            Debug.Log("文字の長さが不正です : " + name);
            return false;
        }
        if ( Regex.IsMatch( name, PATTERN_SPECIAL ) )
        {
            Debug.Log("不正です : " + name);
            return false;
        }

        return true;
    }
    public bool checkNameWidth(string name)
    {
        // UTF-8 uses one byte per character only for U+0000–U+007F. "Mai" is 3 chars and 3 bytes,
        // so it passes; "真衣" is 2 chars and 6 bytes, so it fails.
        if (name.Length != Encoding.GetEncoding("utf-8").GetByteCount(name))
        {
            Debug.Log("不適正な名前「全角の名前」です(翻訳版) : " + name);
            return false;
        }
        else
        {
            Debug.Log("適正な名前です「半角かどうかチェック」(翻訳版) : " + name);
            return true;
        }
    }

    /// <summary>
    /// Steps the request enumerator by hand and waits one frame per step. Any yield value the
    /// request returns is discarded rather than awaited.
    /// </summary>
    public IEnumerator Using(Dictionary<string, object> sendDic)
    {
        string responseData = string.Empty;

        IEnumerator process = CommonWebRequest.Api("/api/post_profile_api.php", sendDic, 
                                        (response) => { responseData = response; }, true, null);

        while(process.MoveNext()) yield return null;

        // An empty reply clears isRoll so the player can press OK again. On a non-empty reply the
        // flag stays set while the popup closes and the play scene loads.
        if(string.IsNullOrEmpty(responseData))
        {
            this.isRoll = false;
            yield break;
        }

        CommonPopupManager.ClosePopup();
        CommonSceneManager.GotoPlayScene(this);
    }
    #endregion

    #region ランダムネーム

    public void OnPressSampleButton()
    {
        // The lists are built only once per popup instance. There are 10 first names and 11 last
        // names, all within the 10-character limit.
        if (this.sampleLastNameList == null || this.sampleFirstNameList == null)
        {
            this.sampleLastNameList = new List<string>();
            this.sampleFirstNameList = new List<string>();
            // 名前のハードコーディング
            
            this.sampleFirstNameList.Add("Hannah");
            this.sampleFirstNameList.Add("Alexis");
            this.sampleFirstNameList.Add("Mai");
            this.sampleFirstNameList.Add("Lauren");
            this.sampleFirstNameList.Add("Madison");
            this.sampleFirstNameList.Add("Rebecca");
            this.sampleFirstNameList.Add("Breanna");
            this.sampleFirstNameList.Add("Kana");
            this.sampleFirstNameList.Add("Erica");
            this.sampleFirstNameList.Add("Gabrielle");
            
            // 名前のハードコーディング
            this.sampleLastNameList.Add("Miller");
            this.sampleLastNameList.Add("Davis");
            this.sampleLastNameList.Add("Saito");
            this.sampleLastNameList.Add("Garcia");
            this.sampleLastNameList.Add("Wilson");
            this.sampleLastNameList.Add("Rodriguez");
            this.sampleLastNameList.Add("Harris");
            this.sampleLastNameList.Add("Jackson");
            this.sampleLastNameList.Add("Martin");
            this.sampleLastNameList.Add("Tanaka");
            this.sampleLastNameList.Add("McFadden");
        }

        // The integer Random.Range excludes its upper bound, so each index falls in 0..Count-1.
        int firstNameIndex = UnityEngine.Random.Range(0,this.sampleFirstNameList.Count);
        int lastNameIndex = UnityEngine.Random.Range(0,this.sampleLastNameList.Count);
        // Only the input fields are written here; OK validates the firstName and lastName labels.
        this.firstNameInput.text = this.sampleFirstNameList[firstNameIndex];
        this.lastNameInput.text = this.sampleLastNameList[lastNameIndex];

    }
    #endregion

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
        // Returns to the scene stored in session data, or to HomeScene when none is stored.
        StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
    }
}
