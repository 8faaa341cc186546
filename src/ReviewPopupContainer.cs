/*
 * Runs a star-rating popup for a story: Show fills the texts and starts the rating at five stars,
 * the five star buttons change ratingState, and SetReviewButtonColor redraws each star's fill from
 * that state. The OK button sends the story id held in session and the rating to the server
 * through StoryRatingRegistDao, then closes the popup and clears that session id. When the master
 * data disables reviews, SetReview hides the write-review controls and moves the OK button to the
 * center. Otherwise the write button opens a separate review editor, which can also close this
 * popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReviewPopupContainer : MonoBehaviour
{
    /// <summary>
    /// Values 1 to 5 are the star counts sent as rating_number; RATING0 means no stars and is only
    /// the field's default before Show runs.
    /// </summary>
    public enum rating
    {
        RATING0 = 0,
        RATING1,
        RATING2,
        RATING3,
        RATING4,
        RATING5
    }

    // 評価済みフラグ
    private bool isReview = false;
    // レビュー評価状態
    private rating ratingState;

    public void Show()
    {
        SetReview();

        // Show starts the rating at five stars, so the star buttons can only lower it from there
        // or raise it back.
        ratingState = rating.RATING5;

        this.transform.gameObject.SetActive(true);
        this.transform.Find("Message").GetComponent<UILabel>().text = Message.ReviewMessage;
        this.transform.Find("WriteLabel").GetComponent<UILabel>().text = Message.ReviewWriteLabel;
        this.transform.Find("WriteNoteLabel").GetComponent<UILabel>().text = Message.ReviewWriteNoteLabel;
        this.transform.Find("OkButton/Label").GetComponent<UILabel>().text = Message.ReviewCloseButton;
        this.transform.Find("ReviewWriteButton/Label").GetComponent<UILabel>().text = Message.ReviewWriteButton;
    }

    /// <summary>
    ///  レビュー可不可の判定を行い、表示を制御する
    /// </summary>
    private void SetReview()
    {
        // レビュー可能判定
        if (!MasterDao.FunctionDao.isEnableReview())
        {
            // With reviews disabled, only the rating panel and OK button stay visible; the panel
            // is shifted down 20 units and the OK button is placed at x = 0, keeping its height.
            this.transform.Find("WriteLabel").gameObject.SetActive(false);
            this.transform.Find("WriteNoteLabel").gameObject.SetActive(false);
            this.transform.Find("ReviewWriteButton").gameObject.SetActive(false);
            this.transform.Find("Icon").gameObject.SetActive(false);

            this.transform.Find("ReviewPanel").localPosition = new UnityEngine.Vector2(this.transform.Find("ReviewPanel").localPosition.x, this.transform.Find("ReviewPanel").localPosition.y - 20f);
            this.transform.Find("OkButton/Label").GetComponent<UILabel>().text = Message.OK;

            this.transform.Find("OkButton").localPosition = new UnityEngine.Vector2(0, this.transform.Find("OkButton").localPosition.y);

            // The same color is set for the normal, hover and pressed states, so the button does
            // not change color when touched.
            this.transform.Find("OkButton").GetComponent<UISprite>().color = ColorsUtility.GetColor("#CE5296FF");
            this.transform.Find("OkButton").GetComponent<UIButton>().hover = ColorsUtility.GetColor("#CE5296FF");
            this.transform.Find("OkButton").GetComponent<UIButton>().pressed = ColorsUtility.GetColor("#CE5296FF");
            this.transform.Find("OkButton").GetComponent<UIButton>().defaultColor = ColorsUtility.GetColor("#CE5296FF");
        }
    }

    /// <summary>
    /// OKボタン押下アクション
    /// </summary>
    public void OnOkButton()
    {
        // Every star tap yields 1 to 5, so RATING0 can only be the default before Show; in that
        // case an error text is shown and nothing is sent.
        if (ratingState == rating.RATING0)
        {
            this.transform.Find("ErrorLabel").GetComponent<UILabel>().text = Message.RatingError;
            return;
        }

        StartCoroutine(RatingRegistTask());
    }

    /// <summary>
    /// 作品レビュー書く押下アクション
    /// </summary>
    public void OnReviewWriteButton()
    {
        // The editor's close callback calls ClosePopup once more for this popup, but only after
        // the editor has reported true through the callback passed below, which sets isReview.
        var obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewEditWidePopup"), delegate
        {
            if (this.isReview)
            {
                CommonPopupManager.ClosePopup();
            }
        });
        // The editor receives the story id from session and the current star count as an int, so
        // RATING4 is passed as 4.
        obj.GetComponent<StoryReviewEditWidePopup>().ShowPopup(
            SessionData.Get<int>(SessionDataKey.REVIEW_GSTORY_ID),
            (int)(this.ratingState),
            delegate(bool flag)
            {
                this.isReview = flag;
            }
        );
    }

    /// <summary>
    /// 評価情報の登録処理
    /// </summary>
    private IEnumerator RatingRegistTask()
    {
        // 送信情報作成
        var sendDic = new Dictionary<string, object>();
        // rating_number is the enum's numeric value, so four stars sends 4.
        sendDic.Add("gstory_id", SessionData.Get<int>(SessionDataKey.REVIEW_GSTORY_ID));
        sendDic.Add("rating_number", (int)(this.ratingState));

        // データ通信
        yield return StartCoroutine(StoryRatingRegistDao.Using(sendDic));

        // Status 1 shows Message.RatingMessage and closes when it is dismissed; any other status
        // closes at once. In both cases the session story id is set to 0 straight away, before the
        // message is dismissed.
        if (StoryRatingRegistDao.RatingStatus == 1)
        {
            CommonPopupManager.ShowSmallPopupMessage(
               Message.RatingMessage,
               delegate
               { CommonPopupManager.ClosePopup(); }
           );
        }
        else
        {
            CommonPopupManager.ClosePopup();
        }

        // Session情報削除
        SessionData.Set<int>(SessionDataKey.REVIEW_GSTORY_ID, 0);
    }

    /// <summary>
    /// Button one always sets one star, so the buttons never bring the rating below one.
    /// </summary>
    public void OnTapReviewButton1()
    {
        this.ratingState = rating.RATING1;
        SetReviewButtonColor();
    }

    public void OnTapReviewButton2()
    {
        // Tapping the star that matches the current rating lowers it by one; tapping any other
        // star jumps to it. From 3, tapping star 3 gives 2, and tapping it again gives 3.
        this.ratingState = this.ratingState == rating.RATING2 ? rating.RATING1 : rating.RATING2;
        SetReviewButtonColor();
    }

    public void OnTapReviewButton3()
    {
        this.ratingState = this.ratingState == rating.RATING3 ? rating.RATING2 : rating.RATING3;
        SetReviewButtonColor();
    }

    public void OnTapReviewButton4()
    {
        this.ratingState = this.ratingState == rating.RATING4 ? rating.RATING3 : rating.RATING4;
        SetReviewButtonColor();
    }

    public void OnTapReviewButton5()
    {
        this.ratingState = this.ratingState == rating.RATING5 ? rating.RATING4 : rating.RATING5;
        SetReviewButtonColor();
    }

    private void SetReviewButtonColor()
    {
        // Each star is paired with the rating just below its own number, because
        // SetOneReviewButtonColor fills a star only when ratingState is strictly greater. With
        // RATING3, stars 1 to 3 are filled and stars 4 and 5 are empty.
        SetOneReviewButtonColor(this.transform.Find("ReviewPanel/ReviewButton1"), rating.RATING0);
        SetOneReviewButtonColor(this.transform.Find("ReviewPanel/ReviewButton2"), rating.RATING1);
        SetOneReviewButtonColor(this.transform.Find("ReviewPanel/ReviewButton3"), rating.RATING2);
        SetOneReviewButtonColor(this.transform.Find("ReviewPanel/ReviewButton4"), rating.RATING3);
        SetOneReviewButtonColor(this.transform.Find("ReviewPanel/ReviewButton5"), rating.RATING4);
    }

    private void SetOneReviewButtonColor(Transform target, rating targetRating)
    {
        // A star missing from the hierarchy is skipped instead of throwing.
        if (target == null)
        {
            return;
        }
        // The fill is all or nothing, 1 or 0, never partial.
        float rate = this.ratingState > targetRating ? 1f : 0f;
        target.Find("Filled").GetComponent<UISprite>().fillAmount = rate;
    }
}
