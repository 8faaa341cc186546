/*
 * Builds one home-screen row of story banners from master data, wires each banner's buttons to
 * reading, exchange and popup actions, and fills in missing captions after the row is built.
 * SetHomeBanner filters the supplied banner list by layout id and picks a builder by layout type:
 * a capped "story list", a "scenario choice" list or a "new" list. Each builder clones the
 * serialized banner template once per story through CreateBanner or CreateScenarioChoiceBanner,
 * then destroys the template. Stories without a cached caption are gathered in a static set shared
 * by every instance and sent in one caption request. Update then keeps rereading captions into the
 * labels until none is empty. Buttons are bound by method name through EventDelegate, so the
 * handler names and parameter order here must stay in step with those bindings.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ストーリーリスト
/// </summary>
public class StoryListContainer : IHomeBanner
{
	/// <summary>
	/// Template banner cloned for every story. It is destroyed once a builder finishes, so a
	/// container can be populated only once; a second builder call would have nothing to clone.
	/// </summary>
	[SerializeField]
	GameObject mStoryBannerBase = null;

	/// <summary>
	/// Set by each builder to the number of banner slots used plus one, so it is nonzero even when
	/// no banner was made. Update does nothing while it is zero and uses it as the upper bound when
	/// scanning banner names.
	/// </summary>
	int baneerCount = 0;
    /// <summary>
    /// Story ids whose caption was empty when their banner was built. It is static, so every
    /// container instance shares it, and each builder replaces it with a fresh set before creating
    /// banners.
    /// </summary>
    static HashSet<int> gstoryHashList = new HashSet<int>();
    UILabel storyLabel;

    /// <summary>
    /// Becomes true once Update has found every caption label filled; it is reset to false whenever
    /// any label is still empty, so the refresh pass repeats each frame until all captions arrive.
    /// </summary>
    bool isCompNewList = false;

    static Action biu = null;

	#region MonoBehaviour
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
    }
	

	// Update is called once per frame
	void Update()
	{
        // Runs only after a builder has set baneerCount. Banners are named by four-digit index
        // ("0000", "0001", ...), so each one is found by path, and indices that have no banner
        // (including the last value of i, since baneerCount is one more than the slots used) give
        // null and are skipped.
        if(baneerCount != 0 && !isCompNewList)
        {
            // Assumes success first; the loop clears the flag again if any caption is still empty,
            // so the next frame retries.
            isCompNewList = true;
            for (int i = 0; i < baneerCount; i++)
            {
                var TargetTransform = transform.Find("StoryBannerTable/StoryPanel/StoryGrid/" + i.ToString("0000") + "/CaptionLabel");
                if (TargetTransform == null) continue;

                var TargetLabel = TargetTransform.GetComponent<UILabel>();
                // The story id is read from the GstoryKeepClass that CreateBanner and
                // CreateScenarioChoiceBanner attach to each CaptionLabel. The caption is then
                // looked up again, so captions delivered by the request started in the builders
                // show up here.
                var gstoryId = TargetTransform.GetComponent<GstoryKeepClass>().GstoryId;
                var NewCaption = HomeDao.GetStoryCaption(gstoryId);
                TargetLabel.text = NewCaption;

                // An empty caption means the data has not arrived yet. Clearing the flag keeps
                // Update polling on later frames.
                if (string.IsNullOrEmpty(TargetLabel.text))
                {
                    isCompNewList = false;
                }
            }
        }
    }
    #endregion MonoBehaviour

    #region HOME表示関連
    /// <summary>
    /// ホームバナーの設定
    /// </summary>
    public void SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, int popupId, string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList, IList<MHomeLayoutBannerDto> scenarioChoiceList = null)
    {
        // Requires a child "StoryBannerTable" under this object. The header, icon and list
        // contents are all set up under it.
        var layoutTable = transform.Find("StoryBannerTable").gameObject;
        {
            // A non-empty label fills the header text. An empty one hides the whole header and
            // moves the table to local (0, 43) to take up the space it would have used.
            if (displayLabel != string.Empty)
            {
                var displayLabelObject = layoutTable.transform.Find("ContentHeader/Label").GetComponent<UILabel>();
                displayLabelObject.text = displayLabel;
            }
            else
            {
                layoutTable.transform.Find("ContentHeader").gameObject.SetActive(false);
                layoutTable.transform.localPosition = new Vector3(0, 43);
            }
        }
        // アイコン設定
        {
            // An icon URL adds a UITexture and a LazyLoadTexture to the header icon. The texture
            // is assigned in the load callback, so the 22×22 size set below applies before the
            // image arrives.
            if (IconImageUrl != string.Empty)
            {
                layoutTable.transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
                layoutTable.transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Texture2D Icon) =>
                {
                    layoutTable.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
                });
                layoutTable.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
                layoutTable.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
                layoutTable.transform.Find("ContentsHeader/Icon").GetComponent<UISprite>().enabled = false;
            }
        }

        // 表示作品の取得
        IList<MHomeLayoutBannerDto> pickupList = new List<MHomeLayoutBannerDto>();
        // pickupList holds the whole unfiltered bannerList. Only gstoryList is narrowed to entries
        // whose HomeLayoutId equals layoutId, and list order is kept.
        pickupList = bannerList;
        List<int> gstoryList = new List<int>();
        foreach (var pickup in pickupList)
        {
            if (pickup.HomeLayoutId == layoutId)
                gstoryList.Add(pickup.GstoryId);
        }

        // Layout type 16 builds the capped story list with a "see more" link. Type 19 builds the
        // scenario-choice list from the unfiltered pickupList. Any other type builds the "new"
        // list.
        if (layoutType == 16)
        {
            layoutTable.transform.Find("ContentHeader/MoreStory").gameObject.SetActive(false);
            var seeMoreLabelObject = transform.Find("StoryBannerTable/StoryPanel/StoryGrid/Z_MoreStory/label").gameObject;
            //  すべての作品を見る
            var seeMoreEventDelegate = new EventDelegate(this, "ShowPopupSeeMore");
            // EventDelegate fills parameters by position, so these four values must match the
            // order of ShowPopupSeeMore's parameters: layoutType, layoutId, list, popupId.
            seeMoreEventDelegate.parameters[0].value = layoutType;
            seeMoreEventDelegate.parameters[1].value = layoutId;
            seeMoreEventDelegate.parameters[2].value = pickupList;
            seeMoreEventDelegate.parameters[3].value = popupId;
            var triggerDetail = seeMoreLabelObject.GetComponent<UIEventTrigger>();
            triggerDetail.onClick.Add(seeMoreEventDelegate);

            int storyCount = 3;
            // The "see more" entry is shown when the unfiltered list has more than three entries,
            // which matches the three-banner cap in SetHomeBannerStory.
            if (pickupList.Count > storyCount)
            {
                transform.Find("StoryBannerTable/StoryPanel/StoryGrid/Z_MoreStory").gameObject.SetActive(true);
            }
            // scenarioChoiceList defaults to null in this method's signature, but both list
            // builders read its Count directly, so callers reaching this branch or the final else
            // must pass a list (an empty one is fine).
            SetHomeBannerStory(gstoryList, scenarioChoiceList);
        }
        else if (layoutType == 19)
        {
            SetHomeBannerScenarioChoice(pickupList);
        }
        else
        {
            SetHomeBannerNewStory(gstoryList, scenarioChoiceList);
        }

        // 最終もう一回Update
        UIWidget widget = this.transform.GetComponent<UIWidget>();
        // Both horizontal anchors target the nearest parent UITable, so this container must sit
        // under a UITable or GetComponentInParent returns null and this line throws.
        widget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        widget.leftAnchor.relative = 0.5f;
        widget.leftAnchor.absolute = 0;
        widget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        widget.rightAnchor.relative = 0.5f;
        widget.rightAnchor.absolute = 0;
        // Resetting and then updating the anchors applies the new anchor targets at once instead
        // of waiting for a later anchor pass.
        widget.ResetAnchors();
        widget.UpdateAnchors();
    }
    #endregion HOME表示関連


    /// <summary>
    /// ホームバナー 「新着」用のデータセット
    /// </summary>
    public void SetHomeBannerNewStory(List<int> gstoryList, IList<MHomeLayoutBannerDto> scenarioChoiceList)
    {
        // Builds the "new" list with no cap on the number of stories. The header is hidden and the
        // whole container moves up by 21.5 units to close the gap.
        gstoryHashList = new HashSet<int>();

        // 見れる作品のみ
        var storyBannerTable = transform.Find("StoryBannerTable").gameObject;
        var storyGird = storyBannerTable.transform.Find("StoryPanel/StoryGrid").gameObject;
        storyBannerTable.transform.Find("ContentHeader").gameObject.SetActive(false);
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 21.5f, transform.localPosition.z);
        // index counts the banners actually created. Stories with missing story or title master
        // data are skipped before a slot is assigned, so banner names stay contiguous.
        int index = 0;
        foreach (var gstoryId in gstoryList)
        {
            var gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
            if (gstoryDto == null) continue;
            var titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
            if (titleDto == null) continue;

            bool scenarioChoiceFlag = false;
            // A story gets the scenario-choice banner only when the list is non-empty, the user
            // has not purchased the story, and the list has an entry with the same story id. The
            // first match wins; everything else falls back to the normal banner.
            if (scenarioChoiceList.Count > 0)
            {
                if (!UserDao.PurchaseGstoryList.Contains(gstoryId))
                {
                    foreach (var scenarioChoice in scenarioChoiceList)
                    {
                        if (gstoryId == scenarioChoice.GstoryId)
                        {
                            CreateScenarioChoiceBanner(index, gstoryId, storyGird, scenarioChoice.ScenarioChoiceDto);
                            index++;
                            scenarioChoiceFlag = true;
                            break;
                        }
                    }
                }
            }
            if (!scenarioChoiceFlag)
            {
                CreateBanner(index, gstoryId, storyGird);
                index++;
            }
        }
        // One more than the number of banners, matching the other builders. Update treats it as an
        // exclusive bound on the index it scans.
        baneerCount = index + 1;

        // The template is destroyed only after every clone has been instantiated from it. The grid
        // is then repositioned so the new children are laid out.
        Destroy(mStoryBannerBase);
        storyGird.GetComponent<UIGrid>().Reposition();
        // One request covers every story whose banner was built without a caption. The ids go
        // under the key "gstory_id" as a list.
        if (gstoryHashList.Count != 0)
        {
            var gstoryId = gstoryHashList.ToList();

            var sendDic = new Dictionary<string, object>();
            sendDic.Add("gstory_id", gstoryId);
            StartCoroutine(HomeCaptionDao.Using(sendDic));
        }
    }

    /// <summary>
    /// ホームバナー 「ストーリー一覧」用のデータセット
    /// </summary>
    public void SetHomeBannerStory(List<int> gstoryList, IList<MHomeLayoutBannerDto> scenarioChoiceList)
    {
        // Builds the capped story list. It shows at most three banners, and any stories after the
        // cap are passed over without effect.
        gstoryHashList = new HashSet<int>();

        // 見れる作品のみ
        var storyGird = transform.Find("StoryBannerTable/StoryPanel/StoryGrid").gameObject;
        int storyCount = 3;
        int index = 0;
        foreach (var gstoryId in gstoryList)
        {
            bool scenarioChoiceFlag = false;
            // The cap is checked against index, which rises after each create call. CreateBanner
            // and CreateScenarioChoiceBanner return early without a banner when master data is
            // missing, so such a story still uses one of the three slots.
            if (index < storyCount)
            {
                if (scenarioChoiceList.Count > 0)
                {
                    if (!UserDao.PurchaseGstoryList.Contains(gstoryId))
                    {
                        foreach (var scenarioChoice in scenarioChoiceList)
                        {
                            if (gstoryId == scenarioChoice.GstoryId)
                            {
                                CreateScenarioChoiceBanner(index, gstoryId, storyGird, scenarioChoice.ScenarioChoiceDto);
                                index++;
                                scenarioChoiceFlag = true;
                                break;
                            }
                        }
                    }
                }
                if (!scenarioChoiceFlag)
                {
                    CreateBanner(index, gstoryId, storyGird);
                    index++;
                }
            }
        }
        // Same meaning as in the other builders: slots used plus one.
        baneerCount = index + 1;

        Destroy(mStoryBannerBase);
        storyGird.GetComponent<UIGrid>().Reposition();
        if (gstoryHashList.Count != 0)
        {
            var gstoryId = gstoryHashList.ToList();

            var sendDic = new Dictionary<string, object>();
            sendDic.Add("gstory_id", gstoryId);
            StartCoroutine(HomeCaptionDao.Using(sendDic));
        }
    }

    /// <summary>
    /// ホームバナー 「のこり僅か」用のデータセット
    /// </summary>
    public void SetHomeBannerScenarioChoice(IList<MHomeLayoutBannerDto> bannerList)
    {
        // Builds the scenario-choice list from the unfiltered banner list, up to twenty entries.
        // Each entry's own ScenarioChoiceDto is used, and purchased stories get the normal banner
        // instead.
        gstoryHashList = new HashSet<int>();

        // 見れる作品のみ
        var storyGird = transform.Find("StoryBannerTable/StoryPanel/StoryGrid").gameObject;
        int storyCount = 20;
        int index = 0;
        foreach (var pickup in bannerList)
        {
            if (index < storyCount)
            {
                // Purchase status decides the banner kind. An unpurchased story uses the
                // scenario-choice banner, while an owned one uses the normal read or exchange
                // banner.
                if (!UserDao.PurchaseGstoryList.Contains(pickup.GstoryId))
                    CreateScenarioChoiceBanner(index, pickup.GstoryId, storyGird, pickup.ScenarioChoiceDto);
                else
                    CreateBanner(index, pickup.GstoryId, storyGird);
                // index advances for every entry under the cap, even when the create call made no
                // banner because master data was missing.
                index++;
            }
        }
        baneerCount = index + 1;

        Destroy(mStoryBannerBase);
        storyGird.GetComponent<UIGrid>().Reposition();
        if (gstoryHashList.Count != 0)
        {
            var gstoryId = gstoryHashList.ToList();

            var sendDic = new Dictionary<string, object>();
            sendDic.Add("gstory_id", gstoryId);
            StartCoroutine(HomeCaptionDao.Using(sendDic));
        }
    }

    /// <summary>
    /// Clones the template for one story and fills its text, images, rating, buttons and tap
    /// handlers. It returns without creating anything if the story or its title is missing from
    /// master data.
    /// </summary>
    private void CreateBanner(int index, int gstoryId, GameObject grid)
    {
        var gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        if (gstoryDto == null) return;
        var titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
        if (titleDto == null) return;

        var titleId = gstoryDto.TitleId;
        var gstoryImgUrl = gstoryDto.ImgUrl;
        var titleLogoUrl = titleDto.ImgUrl;
        var titleName = titleDto.Name;
        var gstoryName = gstoryDto.Name;
        var storyDetail = gstoryDto.Detail;
        // The cached caption may be empty here. The story is then queued for the caption request
        // below, and Update fills the label later.
        var listCaption = HomeDao.GetStoryCaption(gstoryId);
        var bgColor = titleDto.BgColor1;
        var textColor = titleDto.TextColor1;
        var newFlag = gstoryDto.NewStoryFlag;
        var rating = gstoryDto.RatingAverage;
        var ratingCount = gstoryDto.RatingCount;


        // The clone is parented to the grid. Its four-digit name (index 7 gives "0007") is what
        // Update uses to find the caption label again.
        var bannerObject = Instantiate(mStoryBannerBase, grid.transform);
        bannerObject.name = index.ToString("0000");

        // 説明文
        var displayLabel = bannerObject.transform.Find("DisplayLabel").gameObject;
        // An empty detail text hides the whole DisplayLabel block instead of showing a blank
        // label.
        if (!string.IsNullOrEmpty(storyDetail))
        {
            displayLabel.transform.Find("Label").GetComponent<UILabel>().text = storyDetail;
        }
        else
        {
            displayLabel.SetActive(false);
        }
        // タイトル
        bannerObject.transform.Find("Story").GetComponent<UILabel>().text = gstoryName;
        // 「NEW」
        bannerObject.transform.Find("NewBand").gameObject.SetActive(newFlag);

        // 画像読み込み(作品)
        bannerObject.AddComponent<LazyLoadTexture>().SetUrl(gstoryImgUrl, (Texture2D texture) =>
        {
            bannerObject.transform.Find("Loading").gameObject.SetActive(false);
            bannerObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
            bannerObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });
        // 画像読み込み(ロゴ)
        bannerObject.AddComponent<LazyLoadTexture>().SetUrl(titleLogoUrl, (Texture2D texture) =>
        {
            bannerObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        // キャプション
        var captionLabel = bannerObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
        captionLabel.text = listCaption;
        captionLabel.color = GetColor("#9B9B9BFF");
        captionLabel.effectColor = GetColor("#9B9B9BFF");

        // The story id is stored on the caption label object so Update can look up the caption
        // again without its own id list.
        var keepObject = bannerObject.transform.Find("CaptionLabel").gameObject;
        var gstoryKeep = keepObject.AddComponent<GstoryKeepClass>();
        gstoryKeep.GstoryId = gstoryId; // IDを入れておく

        // キャプションがないときは通信を呼ぶ
        if (string.IsNullOrEmpty(listCaption) && gstoryId != 0)
        {
            gstoryHashList.Add(gstoryId);
        }

        // ★はNovel or Comic or Webtoonでできない
        if ((gstoryDto.StoryType == 1 || gstoryDto.StoryType == 3) || gstoryDto.StoryType == 5)
        {
            bannerObject.transform.Find("Rating").gameObject.SetActive(false);
            bannerObject.transform.Find("RatingCount").gameObject.SetActive(false);
        }
        else
        {
            // ★
            var ratingBar = bannerObject.transform.Find("Rating").GetComponent<UIProgressBar>();
            // The average is mapped onto the bar's 0–1 range by dividing by 5; an average of 3.5
            // gives 0.7.
            ratingBar.value = (float)rating / 5;

            // Backgroundの親を変更する
            bannerObject.transform.Find("Rating/Background").parent = bannerObject.transform;

            // ★カウント
            var ratingCountLabel = bannerObject.transform.Find("RatingCount").GetComponent<UILabel>();
            ratingCountLabel.text = "(" + ratingCount.ToString() + ")";
        }


        // Purchase status drives both button blocks below. The read and exchange buttons can both
        // end up active when a story has a free chapter and still costs points.
        var isStoryPurchase = UserDao.isGstoryPurchase(gstoryId);

        var exchangeButton = bannerObject.transform.Find("ExchangeButton").gameObject;
        // The read button appears when the story is owned or has a free chapter. Showing it also
        // hides the exchange button, which the next block may turn back on.
        if (isStoryPurchase || gstoryDto.FreeChapterId != 0)
        {
            // 読めるとき
            var readButton = bannerObject.transform.Find("ReadButton").gameObject;
            var readLabel = readButton.transform.Find("Label").GetComponent<UILabel>();
            // Label order: owned or costing no points gives "read"; flag values 1 and 2 both give
            // the all-free label; anything else gives the trial-read label.
            if (isStoryPurchase || gstoryDto.ExchangePoint <= 0)
            {
                readLabel.text = Message.Read;
            }
            else if (gstoryDto.AllStoryFreeFlag == 1)
            {
                // 全話読めるキャンペーン中
                readLabel.text = Message.AllFreeRead;
            }
            else if (gstoryDto.AllStoryFreeFlag == 2)
            {
                // 限定無料メニュー中
                readLabel.text = Message.AllFreeRead;
            }
            else
            {
                // そうじゃなかったら試し読み
                readLabel.text = Message.TrialRead;
            }

            var readEventDelegate = new EventDelegate(this, "OnReadStory");
            // Parameter order matches OnReadStory(index, gstoryId); renaming that method or
            // reordering its parameters breaks this by-name binding.
            readEventDelegate.parameters[0].value = index;
            readEventDelegate.parameters[1].value = gstoryId;
            var triggerRead = readButton.GetComponent<UIEventTrigger>();
            triggerRead.onClick.Add(readEventDelegate);

            readButton.SetActive(true);
            exchangeButton.SetActive(false);
        }
        // Exchange is offered whenever the story is unowned and costs points, whatever the read
        // block did.
        if (!isStoryPurchase && 0 < gstoryDto.ExchangePoint)
        {
            // 交換しないと読めないとき
            exchangeButton = bannerObject.transform.Find("ExchangeButton").gameObject;
            var exchangeLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
            exchangeLabel.text = string.Format(Message.ExchangePointText, gstoryDto.ExchangePoint.ToString());

            bool saleFlag = false;
            // A positive pre-sale price marks a sale. The discount is the pre-sale price minus the
            // current price, so 500 before and 300 now shows 200 off.
            if (gstoryDto.SaleBeforeExchangePoint > 0)
            {
                // セール中
                var saleObject = exchangeButton.transform.Find("SaleObject");
                var beforePointLabel = saleObject.Find("BeforePointLabel").GetComponent<UILabel>();
                var afterPointLabel = saleObject.Find("AfterPointLabel").GetComponent<UILabel>();
                var discountLabel = saleObject.Find("DiscountLabel").GetComponent<UILabel>();
                var discountPoint = (double)gstoryDto.SaleBeforeExchangePoint - (double)gstoryDto.ExchangePoint;

                beforePointLabel.text = string.Format(Message.ExchangePointText, gstoryDto.SaleBeforeExchangePoint);
                afterPointLabel.text = string.Format(Message.SaleAfterPoint, gstoryDto.ExchangePoint);
                discountLabel.text = string.Format(Message.SaleDiscountPoint, discountPoint);

                // The plain price label is swapped for the sale block only when the discount is
                // positive. saleFlag is still set for any sale entry, even one with no real
                // discount.
                if (discountPoint > 0)
                {
                    exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                    saleObject.gameObject.SetActive(true);
                }
                saleFlag = true;
            }
            else if (UserDao.isGstoryTimeSale(gstoryId))
            {
                // 期間限定セール
                int salePoint = UserDao.GetTimeSalePoint(gstoryId);
                var saleObject = exchangeButton.transform.Find("SaleObject");
                var beforePointLabel = saleObject.Find("BeforePointLabel").GetComponent<UILabel>();
                var afterPointLabel = saleObject.Find("AfterPointLabel").GetComponent<UILabel>();
                var discountLabel = saleObject.Find("DiscountLabel").GetComponent<UILabel>();
                var discountPoint = (double)gstoryDto.BaseExchangePoint - (double)salePoint;

                beforePointLabel.text = string.Format(Message.ExchangePointText, gstoryDto.BaseExchangePoint);
                afterPointLabel.text = string.Format(Message.SaleAfterPoint, salePoint);
                discountLabel.text = string.Format(Message.SaleDiscountPoint, discountPoint);

                if (discountPoint > 0)
                {
                    exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                    saleObject.gameObject.SetActive(true);
                }
                saleFlag = true;
            }

            // saleFlag travels to OnExchangeStory and on to the coupon popup. Parameter order must
            // match OnExchangeStory(index, gstoryId, saleFlag).
            var exchangeEventDelegate = new EventDelegate(this, "OnExchangeStory");
            exchangeEventDelegate.parameters[0].value = index;
            exchangeEventDelegate.parameters[1].value = gstoryId;
            exchangeEventDelegate.parameters[2].value = saleFlag;
            var triggerExchange = exchangeButton.GetComponent<UIEventTrigger>();
            triggerExchange.onClick.Add(exchangeEventDelegate);

            exchangeButton.SetActive(true);
        }
        // 残り時間は表示しない
        bannerObject.transform.Find("Remaining").gameObject.SetActive(false);

        // 作品詳細ポップアップ
        var eventDelegate = new EventDelegate(this, "ShowPopupStoryDetail");
        // A tap anywhere on the banner opens the story detail popup. ShowPopupStoryDetail reads
        // the HomeLayoutBannerItem attached below from the tapped object.
        eventDelegate.parameters[0].value = index;
        eventDelegate.parameters[1].value = gstoryId;
        UIEventTrigger trigger = bannerObject.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(eventDelegate);

        // ItemのInit
        var homeLayoutBannerDicts = new Dictionary<string, object>
        {
            {"hlid", 2},          // HomeLayoutId
            {"tid", titleId},     // タイトルID
            {"gsid", gstoryId}    // GstoryId
        };
        // The item is always given layout id 2 and the story-layout type, whatever layout this
        // container was built for.
        var data = new MHomeLayoutBannerDto(homeLayoutBannerDicts);
        HomeLayoutBannerItem bannerItemObject = bannerObject.AddComponent<HomeLayoutBannerItem>();
        bannerItemObject.Init(data, this, HomeSceneController.E_HomeLayoutType.storyLayoutType);
    }

    /// <summary>
    /// Builds a banner whose read button starts the first scenario. The second button becomes a
    /// "next chapter" button that is either time-locked with a countdown or already open, depending
    /// on the scenario-choice data.
    /// </summary>
    private void CreateScenarioChoiceBanner(int index, int gstoryId, GameObject grid, ScenarioChoiceStoryDto scenarioChoiceDto)
    {
        // The next-release time is compared to this string by exact text equality, so only that
        // exact text counts as "no release time".
        var b_DEFAULT_VALUE_DATETIME = "0000-00-00 00:00:00";
        var chapterInitNumber = 1;
        var intZero = 0;

        var gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        if (gstoryDto == null) return;
        var titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
        if (titleDto == null) return;

        var titleId = gstoryDto.TitleId;
        var gstoryImgUrl = gstoryDto.ImgUrl;
        var titleLogoUrl = titleDto.ImgUrl;
        var titleName = titleDto.Name;
        var gstoryName = gstoryDto.Name;
        var storyDetail = gstoryDto.Detail;
        var listCaption = HomeDao.GetStoryCaption(gstoryId);
        var bgColor = titleDto.BgColor1;
        var textColor = titleDto.TextColor1;
        var newFlag = gstoryDto.NewStoryFlag;
        var rating = gstoryDto.RatingAverage;
        var ratingCount = gstoryDto.RatingCount;

        var nowTime = scenarioChoiceDto.NowTime;
        var releaseTime = scenarioChoiceDto.NextReleaseTime;
        var firstScenarioId = scenarioChoiceDto.FirstScenarioId;
        var secondScenarioId = scenarioChoiceDto.NextScenarioId;
        var secondChapterId = scenarioChoiceDto.NextChapterId;
        var chapterName = scenarioChoiceDto.ChapterName;

        // Text, images, caption queueing and rating below follow the same steps as CreateBanner,
        // so the names and paths must stay the same for Update to find the captions.
        var bannerObject = Instantiate(mStoryBannerBase, grid.transform);
        bannerObject.name = index.ToString("0000");

        // 説明文
        var displayLabel = bannerObject.transform.Find("DisplayLabel").gameObject;
        if (!string.IsNullOrEmpty(storyDetail))
        {
            displayLabel.transform.Find("Label").GetComponent<UILabel>().text = storyDetail;
        }
        else
        {
            displayLabel.SetActive(false);
        }
        // タイトル
        bannerObject.transform.Find("Story").GetComponent<UILabel>().text = gstoryName;
        // 「NEW」
        bannerObject.transform.Find("NewBand").gameObject.SetActive(newFlag);

        // 画像読み込み(作品)
        bannerObject.AddComponent<LazyLoadTexture>().SetUrl(gstoryImgUrl, (Texture2D texture) =>
        {
            bannerObject.transform.Find("Loading").gameObject.SetActive(false);
            bannerObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
            bannerObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });
        // 画像読み込み(ロゴ)
        bannerObject.AddComponent<LazyLoadTexture>().SetUrl(titleLogoUrl, (Texture2D texture) =>
        {
            bannerObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        // キャプション
        var captionLabel = bannerObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
        captionLabel.text = listCaption;
        captionLabel.color = GetColor("#9B9B9BFF");
        captionLabel.effectColor = GetColor("#9B9B9BFF");

        var keepObject = bannerObject.transform.Find("CaptionLabel").gameObject;
        var gstoryKeep = keepObject.AddComponent<GstoryKeepClass>();
        gstoryKeep.GstoryId = gstoryId; // IDを入れておく

        // キャプションがないときは通信を呼ぶ
        if (string.IsNullOrEmpty(listCaption) && gstoryId != 0)
        {
            gstoryHashList.Add(gstoryId);
        }

        // ★はNovelでできない
        if ((gstoryDto.StoryType == 1 || gstoryDto.StoryType == 3) || gstoryDto.StoryType == 5)
        {
            bannerObject.transform.Find("Rating").gameObject.SetActive(false);
            bannerObject.transform.Find("RatingCount").gameObject.SetActive(false);
        }
        else
        {
            // ★
            var ratingBar = bannerObject.transform.Find("Rating").GetComponent<UIProgressBar>();
            ratingBar.value = (float)rating / 5;

            // Backgroundの親を変更する
            bannerObject.transform.Find("Rating/Background").parent = bannerObject.transform;

            // ★カウント
            var ratingCountLabel = bannerObject.transform.Find("RatingCount").GetComponent<UILabel>();
            ratingCountLabel.text = "(" + ratingCount.ToString() + ")";
        }

        // 作品詳細ポップアップ
        var eventDelegate = new EventDelegate(this, "ShowPopupStoryDetail");
        eventDelegate.parameters[0].value = index;
        eventDelegate.parameters[1].value = gstoryId;
        UIEventTrigger trigger = bannerObject.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(eventDelegate);

        var readButton = bannerObject.transform.Find("ReadButton").gameObject;
        var exchangeButton = bannerObject.transform.Find("ExchangeButton").gameObject;

        // The read button is always shown with the plain "read" label here. Its tap action is
        // chosen below by whether the next chapter is time-limited.
        var readLabel = readButton.transform.Find("Label").GetComponent<UILabel>();
        readLabel.text = Message.Read;
        readButton.SetActive(true);

        var exchangeLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
        // The exchange button is reused as the next-chapter button, labelled with the chapter name
        // from the scenario-choice data.
        exchangeLabel.text = string.Format(Message.ReadChapter, chapterName);

        // Without a release time or with next chapter id 0, the read button starts the first
        // scenario directly, and the next-chapter button and countdown are hidden.
        if (releaseTime == b_DEFAULT_VALUE_DATETIME || secondChapterId == intZero)
        {
            // 期間限定ではない
            SetStoryEvent(readButton, firstScenarioId, gstoryId);
            exchangeButton.SetActive(false);
            bannerObject.transform.Find("Remaining").gameObject.SetActive(false);    // 残り時間は表示しない
        }
        else
        {
            // 期間限定
            SetPlayLimitFirstStoryEvent(readButton, firstScenarioId, gstoryId);

            var remainingObject = bannerObject.transform.Find("Remaining").gameObject;
            // Both times are text from the scenario-choice data. DateTime.Parse throws a
            // FormatException on text it cannot read, so these fields must hold valid date-times
            // here.
            var release = DateTime.Parse(releaseTime);
            var now = DateTime.Parse(nowTime);
            // Once the release time has passed, the next-chapter button starts the second scenario
            // directly and the countdown shows the "available now" message.
            if (release <= now)
            {
                remainingObject.GetComponent<UILabel>().text = Message.FreeStoryRemainingNow;

                SetStoryEvent(exchangeButton, secondScenarioId, gstoryId);
            }
            else
            {
                TimeSpan time = release - now;
                // Whole days are folded into hours, so a gap of 1 day, 3 hours and 20 minutes
                // gives 27 hours. Minutes are shown only when less than an hour remains.
                int hours = time.Hours + (time.Days * 24);
                int minutes = time.Minutes;
                string remaining = "";
                if (hours > 0)
                {
                    remaining = string.Format(Message.FreeStoryRemainingHour, hours);
                }
                else if (hours <= 0 && minutes > 0)
                {
                    remaining = string.Format(Message.FreeStoryRemainingMinutes, minutes);
                }
                else if (minutes <= 0)
                {
                    remaining = string.Format(Message.FreeStoryRemainingMinutes, 1); // 0分と表示されないように分の最小値を1分にしておく
                }
                remainingObject.GetComponent<UILabel>().text = remaining;

                var tapTrigger = exchangeButton.GetComponent<UIEventTrigger>();
                // Before release, taps on the next-chapter button are handed to
                // TimeLimitReleaseConfirm with the next chapter id instead of being bound to a
                // story start here.
                TimeLimitReleaseConfirm.Singleton().SetCallTrigger(tapTrigger, secondChapterId);
            }
            exchangeButton.SetActive(true);
        }

        // ItemのInit
        var homeLayoutBannerDicts = new Dictionary<string, object>
        {
            {"hlid", 2},          // HomeLayoutId
            {"tid", titleId},     // タイトルID
            {"gsid", gstoryId}    // GstoryId
        };
        var data = new MHomeLayoutBannerDto(homeLayoutBannerDicts);
        HomeLayoutBannerItem bannerItemObject = bannerObject.AddComponent<HomeLayoutBannerItem>();
        bannerItemObject.Init(data, this, HomeSceneController.E_HomeLayoutType.storyLayoutType);
    }

    /// <summary>
    /// NGUI sets UIEventTrigger.current only while a trigger event is running, so this must be
    /// called from the banner's click trigger, which also carries the HomeLayoutBannerItem read
    /// here.
    /// </summary>
    public void ShowPopupStoryDetail(int index, int gstoryId)
    {
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

        var storyBanner = transform.Find("StoryBannerTable/StoryPanel/StoryGrid");
        var prefabObject = Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup");
        // The popup prefab is loaded from Resources by path on every tap and shown through
        // CommonPopupManager; then the story id is handed to the popup.
        var storyDetailPopup = CommonPopupManager.ShowPopup(prefabObject, null);
        var popup = storyDetailPopup.GetComponent<StoryDetailPopup>();
        popup.ShowStoryDetailPopup(gstoryId);
    }
    /// <summary>
    /// ストーリー開始用のイベントセット
    /// </summary>
    void SetStoryEvent(GameObject obj, int scenarioId, int gstoryId)
    {
        // Binds StartStory by name with (scenarioId, gstoryId) in that order on the given object's
        // trigger. Each call adds a handler and none are removed.
        var readEventDelegate = new EventDelegate(this, "StartStory");
        readEventDelegate.parameters[0].value = scenarioId;
        readEventDelegate.parameters[1].value = gstoryId;
        var triggerRead = obj.GetComponent<UIEventTrigger>();
        triggerRead.onClick.Add(readEventDelegate);
    }
    /// <summary>
    /// ストーリー開始用のイベントセット(初回2話先読みリセット)
    /// </summary>
    void SetPlayLimitFirstStoryEvent(GameObject obj, int scenarioId, int gstoryId)
    {
        // Same binding as SetStoryEvent, but it targets StartPlayLimitFirstStory so the user
        // confirms before the one-time reset.
        var readEventDelegate = new EventDelegate(this, "StartPlayLimitFirstStory");
        readEventDelegate.parameters[0].value = scenarioId;
        readEventDelegate.parameters[1].value = gstoryId;
        var triggerRead = obj.GetComponent<UIEventTrigger>();
        triggerRead.onClick.Add(readEventDelegate);
    }
    /// <summary>
    /// ストーリー開始
    /// </summary>
    void StartStory(int scenarioId, int gstoryId)
    {
        // Starts a specific scenario. A missing story gives story type 0. Session values must all
        // be set before the scene load, since the scene is loaded right after.
        var gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        int storyType = (gstoryDto != null) ? gstoryDto.StoryType : 0;
        int gstoryContinueChapterStoryType = UserDao.GetGstoryContinueChapterStoryType(gstoryId);
        SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
        // Novel play mode is set only when the novel DAO exists and reports this story as a novel.
        // Otherwise the play mode already in the session is left as it is.
        if (MasterDao.MNovelDao != null && MasterDao.MNovelDao.isNovel(gstoryId))
        {
            SessionData.Set(SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.novel);
        }
        StoryHelper.SetSpecialStorySession(storyType, gstoryContinueChapterStoryType);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// 初回2話先読みリセット一度だけ可能 ストーリー開始
    /// </summary>
    void StartPlayLimitFirstStory(int scenarioId, int gstoryId)
    {
        var popupFormat = new MessagePopup.Format();
        // Only "Yes" continues. It closes the popup, starts the reset request, sets the scenario
        // in the session and loads the story scene; "No" only closes the popup.
        popupFormat.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();

            // 初回2話先読みはページで毎回チェックしている
            // なのでここで初回2話先読みリセット用の通信を呼んで開始処理に進ませる
            var sendDic = new Dictionary<string, object>();
            sendDic.Add("gstory_id", gstoryId);
            // The reset request is started as its own coroutine and is not waited on, so the scene
            // load below begins while the request is still running.
            StartCoroutine(TimeReleaseResetDao.Using(sendDic));

            SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
            if (MasterDao.MNovelDao != null && MasterDao.MNovelDao.isNovel(gstoryId))
            {
                SessionData.Set(SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.novel);
            }
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        // The confirmation text is shown in a small message popup with the Yes/No format built
        // above.
        CommonPopupManager.ShowSmallPopupMessage(Message.FirstRemind, null, 20, popupFormat, false,false,"[0e1438]");
    }

    /// <summary>
    /// Opens the "see more" popup with the full, unfiltered banner list bound in SetHomeBanner. An
    /// empty string is passed as the last popup argument.
    /// </summary>
    public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
    {
        Debug.Log("CLICK.SEEMORE.layoutType:" + layoutType);
        var prefabObject = Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup");
        var seeMorePopup = CommonPopupManager.ShowPopup(prefabObject, null);
        var popup = seeMorePopup.GetComponent<SeeMorePopup>();
        popup.ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, string.Empty);
    }

	/// <summary>
	/// 指が触れた場合
	/// </summary>
	public void OnPressBanner(GameObject dragScrollObj)
	{
	
	}
	/// <summary>
	/// 指が離れた場合
	/// </summary>
	public void OnReleaseBanner(GameObject dragScrollObj)
	{
	}

    /// <summary>
    ///  読むが押された
    /// </summary>
    public void OnReadStory(int index, int gstoryId)
    {
        // Continues from the user's saved scenario, unlike StartStory, which is given an explicit
        // scenario id. Both set the special-story session values before the scene loads.
        var gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        var scenarioId = UserDao.GetGstoryContinueScenario(gstoryId);
        int storyType = (gstoryDto != null) ? gstoryDto.StoryType : 0;
        int gstoryContinueChapterStoryType = UserDao.GetGstoryContinueChapterStoryType(gstoryId);

        StoryHelper.SetContinueSession(gstoryId, scenarioId);
        StoryHelper.SetSpecialStorySession(storyType, gstoryContinueChapterStoryType);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// 交換するが押された
    /// </summary>
    public void OnExchangeStory(int index, int gstoryId, bool saleFlag)
    {
        // The exchange flow has to wait for a server response, so it runs as a coroutine.
        StartCoroutine(CouponCheck(index, gstoryId, saleFlag));
    }

    /// <summary>
    /// Clears earlier coupon results, waits for the coupon list for this story, and then opens
    /// either the coupon exchange popup or the plain exchange popup.
    /// </summary>
    public IEnumerator CouponCheck(int index, int gstoryId, bool saleFlag)
    {
        // Resetting first keeps a previous story's coupon list from being read if this request
        // leaves the DAO unchanged.
        GetCouponListDao.Reset();

        var sendDic = new Dictionary<string, object>();
        sendDic.Add("m_gstory_id", gstoryId);
        yield return StartCoroutine(GetCouponListDao.Using(sendDic));

        IList<GetCouponListDto> list = GetCouponListDao.GetCouponList;
        // Any coupon opens the coupon popup, given the exchange item id from the DAO, the story,
        // the fixed value 3, the banner index and the sale flag. Without coupons the plain
        // exchange popup is used.
        if(list.Count != 0)
        {
            int mGetItemId = GetCouponListDao.MExchangeGetItemId;
            int intType = 3;
            var prefabObject = Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup");
            var gstoryExchangePopup = CommonPopupManager.ShowPopup(prefabObject, null);
            var popup = gstoryExchangePopup.GetComponent<GstoryExchangeCouponPopup>();
            popup.SetLayout(mGetItemId, gstoryId, intType, index, saleFlag);
        }
        else
        {
            SetExchange(index, gstoryId);
        }
    }

    /// <summary>
    /// Opens the plain exchange popup for the story. The index argument is not used in this method.
    /// </summary>
    public void SetExchange(int index, int gstoryId)
    {
        var storyBanner = transform.Find("StoryBannerTable/StoryPanel/StoryGrid");
        var prefabObject = Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup");
        var gstoryExchangePopup = CommonPopupManager.ShowPopup(prefabObject, null);
        var popup = gstoryExchangePopup.GetComponent<GstoryExchangePopup>();
        popup.SetData(gstoryId);
    }

    //////////////////////////////////////////////
    // サポートメソッド
    //////////////////////////////////////////////
    Color GetColor(string colorCode)
    {
        Color newColor;
        // The bool result of TryParseHtmlString is ignored. Callers here pass the fixed
        // "#9B9B9BFF" string, which is grey at full opacity.
        ColorUtility.TryParseHtmlString(colorCode, out newColor);
        return newColor;
    }
}
