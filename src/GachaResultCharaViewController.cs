/*
 * Fills in a gacha result view from one GetItemInfoDto. SetInfo stores the item and waits for the
 * item thumbnail to download. It then sets the rarity frames, name and comment, and the optional
 * click handler. Last, it waits for the character image before calling the completion callback.
 * Both images are set inside CommonWebRequest.Texture callbacks, so these steps run in order
 * across frames. The stored item is shared with the click handler, which reads it at click time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaResultCharaViewController : MonoBehaviour
{
    [SerializeField]
    Transform itemDisplayObject;

    [SerializeField]
    UIButton buttonItemThumbnail;

    [SerializeField]
    UITexture charaImageTexture;

    [SerializeField]
    UILabel charaCommentLabel;

    GetItemInfoDto _itemInfo;

    const int STORY_THUMBNAIL_SIZE = 132;
    const int CommentMaxLength = 120;
    readonly Vector3 CommentMaxPosition = new Vector3(11, -8, 0);
    readonly Vector3 ItemListButtonCenterPosition = new Vector3(0, -312, 0);

    public IEnumerator SetInfo(GetItemInfoDto getItemInfo, Action<GetItemInfoDto> onClickItemIcon, Action onSettingComplete = null)
    {
        // A null item ends the coroutine at once, leaving the view as it was and never calling
        // onSettingComplete.
        if (getItemInfo == null)
        {
            yield break;
        }

        _itemInfo = getItemInfo;
        yield return SetItemInfo(_itemInfo);
        SetCharaComment(_itemInfo.CharaComment);
        if (onClickItemIcon != null)
        {
            SetOnClickItemIcon(onClickItemIcon);
        }
        yield return SetCharaImage(_itemInfo.CharaImageUrl);
        
        if (onSettingComplete != null)
        {
            onSettingComplete();
        }
    }

    /// <summary>
    /// アイテム情報の表示
    /// </summary>
    private IEnumerator SetItemInfo(GetItemInfoDto getItemInfo)
    {
        // ガチャ後のアイコンテスト
        string itemImg = getItemInfo.GetItemImageUrl;
        UITexture thumnail = itemDisplayObject.Find("Thumbnail").GetComponent<UITexture>();
        // Clearing the texture and resetting uvRect before the download keeps the previous item's
        // image and crop from showing when the view is reused.
        thumnail.mainTexture = null;
        thumnail.uvRect = new Rect(0, 0, 1, 1);
        yield return StartCoroutine(CommonWebRequest.Texture(itemImg, (texture) => {
            itemDisplayObject.Find("Thumbnail/Loading").gameObject.SetActive(false);
            thumnail.mainTexture = texture;
            int width = texture.width;
            int height = texture.height;
            // Landscape images are cropped to a centered square. For 400x200, ratio is 0.5,
            // cutWidth is 100 and cutRatio is 0.25, giving uvRect (0.25, 0, 0.5, 1). Square or
            // portrait images keep the full rect set before the download.
            if (width > height)
            {
                float ratio = (float)height / width;
                int cutWidth = (width - height) / 2;
                float cutRatio = (float)cutWidth / width;
                thumnail.uvRect = new Rect(cutRatio, 0, ratio, 1);
                thumnail.width = STORY_THUMBNAIL_SIZE;
                thumnail.height = STORY_THUMBNAIL_SIZE;
            }
            itemDisplayObject.Find("Thumbnail/FrameAndBg").gameObject.SetActive(true);
        }));

        //レアリティによるエフェクト表示
        if (getItemInfo.Rate == 2)//RARE
        {
            itemDisplayObject.Find("Thumbnail/RareFrame").gameObject.SetActive(true);
            itemDisplayObject.Find("Thumbnail/SuperRareFrame").gameObject.SetActive(false);
        }
        else if (getItemInfo.Rate == 3)//SUPERRARE
        {
            itemDisplayObject.Find("Thumbnail/SuperRareFrame").gameObject.SetActive(true);
            itemDisplayObject.Find("Thumbnail/RareFrame").gameObject.SetActive(false);
        }
        else
        {
            // Both frames are turned off only for rates other than 2 and 3; a rare or super-rare
            // result turns on its own frame and turns the other off.
            itemDisplayObject.Find("Thumbnail/RareFrame").gameObject.SetActive(false);
            itemDisplayObject.Find("Thumbnail/SuperRareFrame").gameObject.SetActive(false);
        }

        itemDisplayObject.Find("ItemName").GetComponent<UILabel>().text = getItemInfo.ItemName;
    }

    /// <summary>
    /// キャラ絵の表示
    /// </summary>
    private IEnumerator SetCharaImage(string imgUrl)
    {
        string charaImg = imgUrl;
        // The character image is applied only when the download callback runs, and SetInfo waits
        // for this before calling onSettingComplete.
        yield return CommonWebRequest.Texture(charaImg, (texture) =>
        {
            charaImageTexture.mainTexture = texture;
        });
    }

    /// <summary>
    /// キャラコメントの表示
    /// </summary>
    private void SetCharaComment(string comment)
    {
        charaCommentLabel.text = comment;
    }

    private void SetOnClickItemIcon(Action<GetItemInfoDto> onClick)
    {
        // EventDelegate.Set replaces earlier handlers on the button, so repeated SetInfo calls
        // don't stack clicks. The lambda reads _itemInfo when clicked, so it passes the latest
        // item set.
        EventDelegate.Set(buttonItemThumbnail.onClick, () =>
        {
            if (onClick != null)
            {
                onClick(_itemInfo);
            }
        });
    }

    /// <summary>
    /// キャラ絵アイテム一覧へ
    /// </summary>
    public void OnItemListButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventItemListScene));
    }

    private string AddNewLineText(string text, int offset = 20)
    {
        int min = 1;
        int numberOfCharacters = offset;
        string longText = text;
        string result = string.Empty;
        if (longText.Length <= offset)
        { // offsetに指定されている文字数分なら何もしない
            return longText;
        }
        // Copies characters one by one and inserts a newline after every offset-th character
        // except the final one. With offset 20, a 45-character text breaks after characters 20 and
        // 40, while a 40-character text gets only the break after 20.
        for (int i = min; i <= longText.Length; i++)
        {
            result += longText[i - 1];
            if (i == numberOfCharacters && i != longText.Length)
            {
                result += "\n";
                numberOfCharacters += offset;
            }
        }
        return result;
    }
}
