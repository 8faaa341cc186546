/*
 * Shows the results of a gacha play from GachaPlayDao.GetItemInfoList, starting from
 * ShowGachaResultPopup. The first item fills a fixed rare-item slot. Each later item is a clone of
 * an item template, placed in a grid that is itself cloned from ItemList/GridBase and reparented
 * under the popup. Both paths lazy-load the image, crop landscape images to a centered square, set
 * the name and show a rare or super-rare frame for Rate 2 or 3.
 */
using UnityEngine;

public class GachaEventResultPopup : MonoBehaviour
{
    private const int STORY_THUMBNAIL_SIZE = 100;
    bool squareFlag;

    void Awake()
    {
    }

    /// <summary>ガチャ結果ウインドウを表示する</summary>
    public void ShowGachaResultPopup()
    {
        SetGetItem();
    }

    /// <summary>
    /// ガチャで獲得したアイテム情報を表示する
    /// </summary>
    private void SetGetItem()
    {
        //アテンション
        UILabel attentionLabel = transform.Find("Background/AttentionLabel").GetComponent<UILabel>();
        attentionLabel.text = Message.GachaEventAttention;

        
        Transform gacaObject = transform.Find("ItemList/GridBase");
        // The grid source is activated before cloning, so the copy starts out active.
        gacaObject.gameObject.SetActive(true);

        //動的に追加するオブジェクトのグリッドを作る
        Transform gachaItemGrid = GameObject.Instantiate(gacaObject) as Transform;
        gachaItemGrid.parent = transform;
        gachaItemGrid.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        gachaItemGrid.localPosition = new Vector3(-140, 75, 0);
        gachaItemGrid.name = "Grid";


        gacaObject.GetComponent<UIGrid>().Reposition();

        // The item template is taken out of the cloned grid and moved to the popup root, so only
        // the per-item clones remain grid children.
        GameObject gachaItemVase = gachaItemGrid.Find("ItemBase").gameObject;
        gachaItemVase.transform.parent = transform;
        gachaItemVase.SetActive(true);

        // getNo counts processed items: 0 fills the rare slot, and 1 and up are grid clones. An
        // empty list creates nothing.
        int getNo = 0;
        foreach (GetItemInfoDto getItemInfo in GachaPlayDao.GetItemInfoList)
        {
            //ガシャアイテムを生成する
            if (getNo == 0)
            {
                //一番目に出てくるアイテム
                GameObject createObject = transform.Find("ItemList/RareItemBase").gameObject;
                CreateRareItem(createObject, getItemInfo);

                getNo++;
            }
            else
            {
                //新しくアイテム作る
                GameObject createObject = (GameObject)GameObject.Instantiate(gachaItemVase, gachaItemGrid);
                // Only the second result, the first grid clone, gets depth 701.
                if (getNo == 1)
                {
                    UIWidget widget = createObject.GetComponent<UIWidget>();
                    widget.depth = 701;
                }
                CreateGetItem(createObject, getItemInfo, getNo);

                getNo++;
            }
        }
    }

    /// <summary>一番目に出てくるアイテム</summary>
    private void CreateRareItem(GameObject rareItemBase, GetItemInfoDto itemInfo)
    {
        //画像を設定
        string fileName = itemInfo.GetItemImageUrl;
        // The callback runs once the texture arrives, so the name and frame below are set before
        // the image appears.
        rareItemBase.AddComponent<LazyLoadTexture>().SetUrl(
            fileName
            ,(texture) => {
                UITexture file = rareItemBase.transform.Find("Icon").GetComponent<UITexture>();
                file.mainTexture = texture;
                int picWid = texture.width;
                int picHei = texture.height;
                //横長の画像は中央を切り出して正方形にする
                if (picWid > picHei)
                {
                    // Crop math for a 200x100 image: judge 0.5, getPosLeft 50, posLeft 0.25, so
                    // uvRect (0.25, 0, 0.5, 1) shows the middle half, and the widget becomes
                    // 100x100. Square or portrait images keep their uvRect and size.
                    float judge = (float)picHei / (float)picWid;
                    // Integer division rounds an odd difference down, e.g. 201x100 gives an offset
                    // of 50.
                    int getPosLeft = (picWid - picHei) / 2;
                    float posLeft = (float)getPosLeft / (float)picWid;
                    rareItemBase.transform.Find("Icon").GetComponent<UITexture>().uvRect = new Rect(posLeft, 0, judge, 1);
                    rareItemBase.transform.Find("Icon").GetComponent<UITexture>().width = STORY_THUMBNAIL_SIZE;
                    rareItemBase.transform.Find("Icon").GetComponent<UITexture>().height = STORY_THUMBNAIL_SIZE;
                    squareFlag = true;
                }
            }
        );

        //アイテム名を設定
        string itemName = string.Empty;
        itemName = itemInfo.ItemName;
        rareItemBase.transform.Find("ItemName").GetComponent<UILabel>().text = itemName;

        //レアアイテムフレーム
        if (itemInfo.Rate == 2)
        {
            rareItemBase.transform.Find("RareFrame").gameObject.SetActive(true);
        }
        else if (itemInfo.Rate == 3)
        {
            rareItemBase.transform.Find("SuperRareFrame").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Same image, crop, name and frame steps as CreateRareItem, applied to a grid clone that is
    /// also renamed by its index.
    /// </summary>
    private void CreateGetItem(GameObject createObject, GetItemInfoDto itemInfo, int index)
    {
        //画像を設定
        string fileName = itemInfo.GetItemImageUrl;
        // Four-digit name, e.g. index 3 gives "0003".
        createObject.name = index.ToString("0000");
        createObject.AddComponent<LazyLoadTexture>().SetUrl(
            fileName
            ,(texture) => {
                UITexture file = createObject.transform.Find("Icon").GetComponent<UITexture>();
                file.mainTexture = texture;
                int picWid = texture.width;
                int picHei = texture.height;
                //横長の画像は中央を切り出して正方形にする
                if (picWid > picHei)
                {
                    float judge = (float)picHei / (float)picWid;
                    int getPosLeft = (picWid - picHei) / 2;
                    float posLeft = (float)getPosLeft / (float)picWid;
                    createObject.transform.Find("Icon").GetComponent<UITexture>().uvRect = new Rect(posLeft, 0, judge, 1);
                    createObject.transform.Find("Icon").GetComponent<UITexture>().width = STORY_THUMBNAIL_SIZE;
                    createObject.transform.Find("Icon").GetComponent<UITexture>().height = STORY_THUMBNAIL_SIZE;
                    squareFlag = true;
                }
            }
        );

        //アイテム名を設定
        string itemName = string.Empty;
        itemName = itemInfo.ItemName;
        createObject.transform.Find("ItemName").GetComponent<UILabel>().text = itemName;

        //レアアイテムフレーム
        if (itemInfo.Rate == 2)
        {
            createObject.transform.Find("RareFrame").gameObject.SetActive(true);
        }
        else if (itemInfo.Rate == 3)
        {
            createObject.transform.Find("SuperRareFrame").gameObject.SetActive(true);
        }
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
