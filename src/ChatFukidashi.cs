/*
 * Shows one chat line as a speech bubble or as a stamp image, next to a character icon. Both
 * textures are loaded from a per-title folder built from the DLC save root plus the session's
 * TITLE_ID. Awake keeps the transforms of the tail, bubble sprite, icon and stamp base. Set fills
 * and sizes the text, chooses bubble or stamp mode, and calls Switch when isSwitch is true; Switch
 * mirrors the layout and applies _mineColor. _Height tells the surrounding list how much vertical
 * space the row needs.
 */
using UnityEngine;

public class ChatFukidashi : MonoBehaviour
{
    public string _name;
    public string _txt;

    [SerializeField]
    private UILabel _label_Name;
    [SerializeField]
    private UILabel _label_text;
    [SerializeField]
    private UILabel _label_IconName;
    [SerializeField]
    private UIWidget _fukidashiRoot;
    [SerializeField]
    private UIWidget _fukidashiSprite;
    [SerializeField]
    private UIWidget _rect;
    [SerializeField]
    private UITexture _Icon;
    [SerializeField]
    private GameObject _IconBase;
    [SerializeField]
    private UIWidget _Shippo;
    [SerializeField]
    private UITexture _Stamp;
    [SerializeField]
    private GameObject _StampBase;
    [SerializeField]
    private Color _defaultColor;
    [SerializeField]
    private Color _mineColor;

    /// <summary>
    /// Transform is a reference type, so these fields point at the live transforms; Switch reads
    /// their current values just before overwriting them. Note that the "fukidashi root" field
    /// holds _fukidashiSprite's transform, not _fukidashiRoot's.
    /// </summary>
    private Transform _default_shippo_trans;
    private Transform _default_fukidashi_root_trans;
    private Transform _default_icon_trans;
    private Transform _default_stamp_trans;

    /// <summary>
    /// The name label's height counts in the bubble test but not in the result, and 50 is added as
    /// padding. Example: sprite 120, name 30 and rect 100 with the bubble active gives 150 &gt;
    /// 100, so the result is 170. A visible stamp of 200 over a rect of 100 gives 250. Otherwise
    /// the result is the rect height.
    /// </summary>
    public float _Height
    {
        get
        {
            if (_fukidashiSprite.height + _label_Name.height > _rect.height && _fukidashiRoot.gameObject.activeSelf)
            {
                return _fukidashiSprite.height + 50;
            }
            else if (_Stamp.height > _rect.height && _StampBase.activeSelf)
            {
                return _Stamp.height + 50;
            }
            else
            {
                return _rect.height;
            }
        }
    }

    void Awake()
    {
        _default_shippo_trans = _Shippo.transform;
        _default_fukidashi_root_trans = _fukidashiSprite.transform;
        _default_icon_trans = _Icon.transform;
        _default_stamp_trans = _StampBase.transform;
    }

    /// <summary>
    /// The name label is always hidden here.
    /// </summary>
    public void Set( string name, string text, string icon, string stamp, bool isSwitch ) 
    {
        string path = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>( SessionDataKey.TITLE_ID ) + "/";
        _label_Name.transform.gameObject.SetActive( false );
        _label_text.transform.localScale = new Vector3( 0.5f, 0.5f, 0.5f );
        _label_text.fontSize = 34;
        _label_text.effectStyle = UILabel.Effect.EXILE;
        _label_text.effectColor = PortalConfig.COLOR_NAVY;
        _label_text.overflowWidth = 500;
        _label_text.text = ChatController.RemoveKakko( text );

        // The other speaker's icon comes from "{name}_icon.png". When isSwitch is true the icon is
        // instead loaded in Switch from the icon argument. If the texture fails to load, _IconBase
        // is turned on.
        if( !isSwitch )
        {
            string file = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>( SessionDataKey.TITLE_ID ) + "/";
            string character = file + string.Format( "{0}_icon.png", name );
            _Icon.mainTexture = FileUtility.Texture2DFromFile( character, 0, 0 );
            if( _Icon.mainTexture == null )
            {
                _IconBase.SetActive( true );
            }
        }
        // Stamp mode hides the bubble and tail. If the stamp file does not load, the stamp base is
        // hidden too, so only the icon remains.
        if( !string.IsNullOrEmpty( stamp ) )
        {
            _fukidashiRoot.gameObject.SetActive( false );
            _Shippo.gameObject.SetActive( false );
           
            string file = path + stamp;
            _Stamp.mainTexture = FileUtility.Texture2DFromFile( file, 0, 0 );
            if( _Stamp.mainTexture == null )
            {
                _StampBase.SetActive( false );
            }
        }
        else
        {
            _StampBase.SetActive( false );
            // For switched lines the bubble and text are anchored top-right, so they grow leftward
            // from the mirrored side.
            if( isSwitch )
            {
                _fukidashiSprite.pivot = UIWidget.Pivot.TopRight;
                _label_text.pivot = UIWidget.Pivot.TopRight;
            }
            // Half the label size plus a 30 margin, matching the 0.5 label scale. Example: a
            // 400x80 label gives a 230x70 bubble.
            _fukidashiSprite.SetRect( 0, 0, _label_text.width / 2 + 30, _label_text.height / 2 + 30);
            _fukidashiSprite.transform.localPosition = Vector3.zero;
            _fukidashiSprite.color = _defaultColor;
            _Shippo.color = _defaultColor;
        }
        if( isSwitch )
            Switch( icon );

        print( "Set " + gameObject.name + " : " + _fukidashiSprite.height );
    }

    /// <summary>
    /// The mirroring runs only when both the bubble and the tail are active, so in stamp mode only
    /// the icon and stamp are moved.
    /// </summary>
    public void Switch( string icon )
    {
        string path = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>( SessionDataKey.TITLE_ID ) + "/";
        string file = path + icon;
        _Icon.mainTexture = FileUtility.Texture2DFromFile( file, 0, 0 );
        // 吹き出し反転
        if( _fukidashiRoot.gameObject.activeSelf && _Shippo.gameObject.activeSelf )
        {
            Vector3 default_shippo = _default_shippo_trans.localPosition;
            Vector3 default_shippo_rotation = _default_shippo_trans.localRotation.eulerAngles;
            // The tail's z rotation is negated, and its x is mirrored and shifted by 64. Example:
            // x 100 becomes -36.
            _Shippo.transform.localRotation = Quaternion.Euler( 0f, 0f, -1f * default_shippo_rotation.z );
            _Shippo.transform.localPosition = new Vector3( default_shippo.x * -1f + 64f, default_shippo.y, 0f );
            Vector3 default_fukidahsi = _default_fukidashi_root_trans.localPosition;
            _fukidashiRoot.transform.localPosition = new Vector3( 180f, default_fukidahsi.y, 0f );
            _label_text.transform.localPosition = new Vector3(-10, 15, 0);
            // The sprite keeps its current x and only its y is set to 25.
            Vector3 default_label = _fukidashiSprite.transform.localPosition;
            _fukidashiSprite.transform.localPosition = new Vector3( default_label.x, 25, 0 );
        }
        // アイコン反転
        Vector3 default_icon = _default_icon_trans.localPosition;
        Vector3 default_icon_rotation = _default_icon_trans.localRotation.eulerAngles;
        _Icon.transform.localRotation = Quaternion.Euler( 0f, 0f, -1f * default_icon_rotation.z );
        // The icon is mirrored across x = 0. Example: x -200 becomes 200.
        _Icon.transform.localPosition = new Vector3( default_icon.x * -1, default_icon.y, 0f );
        
        // スタンプ反転
        if( _StampBase.activeSelf )
        {
            Vector3 default_stamp = _default_stamp_trans.localPosition;
            Vector3 default_stamp_rotation = _default_stamp_trans.localRotation.eulerAngles;
            // The stamp base moves to a fixed x of 50 while keeping its y.
            _StampBase.transform.localPosition = new Vector3( 50, default_stamp.y, 0 );
        }
        _label_Name.pivot = UIWidget.Pivot.Right;
        _Shippo.color = _mineColor;
        _fukidashiSprite.color = _mineColor;
    }

    public void OnTap()
    {
        ChatController.Singleton().OnTapAnyWhere();
    }
}
