/*
 * Converts one bundle row into typed fields with every key required, and exposes them read-only.
 * The image is stored raw and turned into a thumbnail path through MasterDao.SetPathUrl each time
 * ImgUrl is read.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// バンドルテーブルのDto
/// </summary>
public class MBundleDto
{
    private int bundleId;
    private int getItemId;
    private int point;
    private string name;
    private string label;
    private string imgUrl;
    private string caption;
    private int sortNumber;

    public MBundleDto(IDictionary<string, object> data)
    {
        // Convert.ToInt32 accepts boxed integers of other widths or numeric strings, but throws on
        // non-numeric text. A missing key throws from the indexer.
        bundleId     = Convert.ToInt32(data["bid"]);
        getItemId    = Convert.ToInt32(data["giid"]);
        point        = Convert.ToInt32(data["epn"]);
        // The string fields need real string values or null: a number under "name" would fail this
        // cast.
        name         =  (string)data["name"] ;
        label        =  (string)data["label"];
        imgUrl       =  (string)data["img"]  ;
        caption      =  (string)data["caption"];
        sortNumber   = Convert.ToInt32(data["sort"]);
    }

    public int BundleId { get { return bundleId; } }
    public int GetItemId { get { return getItemId; } }
    public int Point { get { return point; } }
    public string Name { get { return name; } }
    public string Label { get { return label; } }
    /// <summary>
    /// Resolved with the bundle table's thumbnail sub-key, not the image sub-key used elsewhere.
    /// </summary>
    public string ImgUrl { get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_bundle, MasterDao.SUB_KEY.thumbnail_file_name); } }
    public string Caption { get { return caption; } }
    public int SortNumber { get { return sortNumber; } }
}
