/// <summary>
/// ギャストーリインナー文言
/// </summary>
public class GstoryCaptionListDto
{
    private int gstoryId;

    private string caption;

    /// <summary>
    ///  コンストラクタ
    /// </summary>
    /// <param name="key">m_gstory_id</param>
    /// <param name="value">caption</param>
    public GstoryCaptionListDto(int key, string value)
    {
        // Both casts are no-ops, since the parameters already have these types.
        gstoryId = (int)key;
        caption = (string)value;
    }

    /// <summary>
    /// m_gstory_id
    /// </summary>
    public int GstoryId
    {
        get 
        { 
            return this.gstoryId; 
        }
    }

    /// <summary>
    /// 文言
    /// </summary>
    public string Caption 
    { 
        get 
        { 
            return this.caption; 
        } 
    }
}
