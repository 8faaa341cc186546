/*
 * Shows a score-clear notice built from the current HomeDao score notice. SetData looks up the
 * story and character names, formats the label, caption and status texts, and loads the story
 * image lazily. Three actions each play a clip on _effectAnimation: a heart get, a close, and an
 * upward flick from the top of the screen. A shared flag lets only the first of these play.
 * OnFinished runs _onFinished, if it is set, and then destroys the panel.
 */
using UnityEngine;

/// <summary>
/// スコアクリア達成パネルのクラス
/// </summary>
public class ScoreClearStoryPanel : MonoBehaviour
{
    //エフェクト用アニメーション
    [SerializeField]
    Animation _effectAnimation;

    //タップ開始位置
    Vector2 _tapStartPosition;
    //タップ終了位置
    Vector2 _tapEndPosition;
    //フリック時間（秒）
    float _flickTime = 0.1f;
    //フリック量
    float _flickMagnitude = 50.0f;
    //タップタイマー
    float _tapTimer;
    //アニメーション再生フラグ
    bool _animationPlayedFlag;

    /// <summary>
    /// 終了時のイベント
    /// </summary>
    public System.Action _onFinished { get; set; }

    /// <summary>
    /// データを反映する
    /// </summary>
    public void SetData()
    {
        GameObject scoreClearStoryObject = transform.Find("ScoreClearStory").gameObject;

        // The notice DTO supplies the story id, character id and score, and the story DTO gives
        // both the story name and the image URL.
        ScoreNoticeListDto dto = HomeDao.ScoreNoticeListDto;
        MGstoryDto _mgstoryDto = MasterDao.MGstoryDao.GetDto(dto.GstoryId);
        string charaName = MasterDao.MCharaDao.GetDto(dto.CharaId).Name;
        string storyName = _mgstoryDto.Name;
        int score = HomeDao.ScoreNoticeListDto.Score;

        // Label gets the character name and score, Caption gets the story name and score, and the
        // status text is formatted with no arguments.
        transform.Find("ScoreClearStory/Label").GetComponent<UILabel>().text = string.Format(Message.ScoreClearLabel, charaName, score);
        transform.Find("ScoreClearStory/Caption").GetComponent<UILabel>().text = string.Format(Message.ScoreClearCaption, storyName, score);
        transform.Find("ScoreClearStory/Status/StatusLabel").GetComponent<UILabel>().text = string.Format(Message.ScoreClearStatus);

        //該当のシナリオ画像を取得
        string image = _mgstoryDto.ImgUrl;
        // As in the other panels, the loading indicator is hidden once the image loads, the
        // texture starts at alpha 0, and its TweenAlpha is enabled.
        scoreClearStoryObject.AddComponent<LazyLoadTexture>().SetUrl(image
            , (Texture2D texture) =>
            {
                //ローディング画像を消す
                scoreClearStoryObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
                //画像をロード
                UITexture execUITexture = scoreClearStoryObject.transform.Find("Texture").GetComponent<UITexture>();
                execUITexture.mainTexture = texture;
                execUITexture.alpha = 0.0f;
                //Alphaのアニメーションを開始
                scoreClearStoryObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            });

        scoreClearStoryObject.SetActive(true);
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        //タッチ入力の場合
        if (0 < Input.touchCount)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                _tapStartPosition = Input.GetTouch(0).position;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                _tapEndPosition = Input.GetTouch(0).position;
                var _position = _tapEndPosition - _tapStartPosition;
                // Unlike the other panels, this flick must go up (y ≥ 0) and start above y = 700
                // in screen pixels. A drag from (300,800) to (310,900) gives (10,100) with a
                // length of about 100.5 and plays the swipe clip, while a drag starting at y = 600
                // does nothing.
                if (_position.magnitude >= _flickMagnitude
                    && _tapTimer <= _flickTime
                    && _position.y >= 0
                    && _tapStartPosition.y > 700
                    && Mathf.Abs(_position.x) < Mathf.Abs(_position.y))
                {
                    this.PlaySwipe();

                }
                _tapTimer = 0.0f;
            }
        }

        //マウス入力の場合
        if (Input.GetMouseButtonDown(0))
        {
            // マウスの位置をタッチ開始の位置へ代入
            _tapStartPosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            // マウスの位置をタッチ終了の位置へ代入
            _tapEndPosition = Input.mousePosition;
            var _position = _tapEndPosition - _tapStartPosition;
            if (_position.magnitude >= _flickMagnitude
                && _tapTimer <= _flickTime
                && _position.y >= 0
                && _tapStartPosition.y > 700
                && Mathf.Abs(_position.x) < Mathf.Abs(_position.y))
            {
                this.PlaySwipe();
            }
            _tapTimer = 0.0f;
        }
    }

    /// <summary>
    ///「ハートゲットした時」の処理
    /// </summary>
    public void PlayHeartGetEffect()
    {
        // All three Play methods share _animationPlayedFlag, so whichever runs first blocks the
        // other two for the rest of the panel's life.
        if (!_animationPlayedFlag)
        {
            _effectAnimation.Play("ScoreClearStoryHeartGetEffect");
            _animationPlayedFlag = true;
        }
    }

    /// <summary>
    ///「クリックで閉じた時」の処理
    /// </summary>
    public void PlayClose()
    {
        if (!_animationPlayedFlag)
        {
            _effectAnimation.Play("ScoreClearStoryClose");
            _animationPlayedFlag = true;
        }
    }

    /// <summary>
    ///「スワイプした時」の処理
    /// </summary>
    public void PlaySwipe()
    {
        if (!_animationPlayedFlag)
        {
            // PlaySwipe only starts the clip and does not close the panel; only OnFinished
            // destroys it.
            _effectAnimation.Play("ScoreClearStorySwipe");
            _animationPlayedFlag = true;
        }
    }

    /// <summary>
    /// Callback on finished animation
    /// </summary>
    public void OnFinished()
    {
        // アニメーション終了時のコールバックを行い、パネルを削除する
        if (_onFinished != null)
        {
            // The callback runs before Destroy is requested.
            _onFinished();
        }

        Destroy(gameObject);
    }
}
