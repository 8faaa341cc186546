/*
 * A chat row for a stamp image, with the speaker's icon shown only on non-switched rows; both are
 * loaded from the per-title download folder. _Height is the stamp height plus 50 padding.
 */
using UnityEngine;

public class ChatStamp : MonoBehaviour
{
    [SerializeField]
    private UIWidget stampWidget;
    [SerializeField]
    private UITexture stampTexture;
    [SerializeField]
    private UIWidget iconWidget;
    [SerializeField]
    private UITexture iconTexture;

    public float _Height
    {
        get
        {
            return stampTexture.height + 50;
        }
    }

    public void Set( string name, string stampFileNameBase, bool isSwitch )
    {
        // The stamp name goes through RemoveKakko before being appended to the folder path.
        string fileName = ChatController.RemoveKakko( stampFileNameBase );
        string path = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>( SessionDataKey.TITLE_ID ) + "/";
        string file = string.Empty;
        if( !isSwitch )
        {
            file = path + string.Format( "{0}_icon.png", name );
            iconTexture.mainTexture = FileUtility.Texture2DFromFile( file, 0, 0 );
        }
        file = path + fileName;
        stampTexture.mainTexture = FileUtility.Texture2DFromFile( file, 0, 0 );
        // When the stamp loads, the widget takes the texture's pixel size, so _Height follows the
        // image. Example: a 256x256 stamp gives a height of 306.
        if( stampTexture.mainTexture != null )
        {
            stampTexture.width = stampTexture.mainTexture.width;
            stampTexture.height = stampTexture.mainTexture.height;
        }
        // Switched rows anchor the stamp top-right at x 220 and load no icon. Other rows place the
        // icon top-left at x -224 and the stamp at x -139.
        if( isSwitch )
        {
            stampWidget.pivot = UIWidget.Pivot.TopRight;
            stampWidget.transform.localPosition = new Vector3( 160 + 60, 50, 0 );
        }
        else
        {
            iconWidget.pivot = UIWidget.Pivot.TopLeft;
            iconWidget.transform.localPosition = new Vector3( -160 - 64, 50, 0 );
            stampWidget.pivot = UIWidget.Pivot.TopLeft;
            stampWidget.transform.localPosition = new Vector3( -80 - 59, 50, 0 );
        }
    }

    public void OnTap()
    {
        ChatController.Singleton().OnTapAnyWhere();
    }
}
