/*
 * Asks the player to spend points to release a past gacha series, then posts the series id to the
 * back-number release API and shows the outcome. ShowPopup shows the point balance before and
 * after the release. OnGachaPlayExecute resets the status and starts StartPostGachaRelease, which
 * waits for Using to read use_status from the response. It then shows a success or failure popup
 * that leads to a scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class GachaReleaseExchangePopup : MonoBehaviour
{
	private bool isClose;
	private int sendGachaSeriesId;
	private string gachaEventTitle;
	private bool isDone;

	/// <summary>
	/// Starts as Impossible and is reset to it before each request, so a request with no usable
	/// response ends as Impossible.
	/// </summary>
	private int useStatus = (int)ReleaseExchangeStatus.Impossible;

	public GachaReleaseExchangePopup()
	{
	}

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void ShowPopup(int gachaSeriesId, int backNumberReleasePoint, string title)
	{
		// A non-positive series id skips the labels and shows the Impossible failure at once.
		if (gachaSeriesId > 0)
		{
			sendGachaSeriesId = gachaSeriesId;
			gachaEventTitle = title;
			((Component)transform.Find("MessageLabel")).GetComponent<UILabel>().text = string.Format(Message.GachaReleaseTitleCaption, gachaEventTitle);
			((Component)transform.Find("UseHeartLabel")).GetComponent<UILabel>().text = string.Format(Message.GachaReleasePoint, UserDao.TotalPoint, UserDao.TotalPoint - backNumberReleasePoint);
			((Component)transform.Find("HeaderLabel")).GetComponent<UILabel>().text = string.Format(Message.GachaReleaseHeader);
		}
		else
		{
			gachaPlayFailure((int)ReleaseExchangeStatus.Impossible);
		}
	}

	public void OnGachaPlayExecute()
	{
		useStatus = (int)ReleaseExchangeStatus.Impossible;
		isDone = false;
		StartCoroutine(StartPostGachaRelease());
	}

	private IEnumerator Using(int gachaSeriesId)
	{
		if (isDone) yield break;
		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		sendDic.Add("m_gacha_series_id", gachaSeriesId);

		var responseData = string.Empty;

		var process = CommonWebRequest.Api("/api/gacha_back_number_release.php", sendDic, response =>
		{
			responseData = response;
		}, true, null);

		// Advances the request one step per frame until it completes; an empty response, or one
		// that isn't a JSON object, leaves useStatus unchanged.
		while (process.MoveNext())
		{
			yield return null;
		}
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		var responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		if (responseDataDic == null)
		{
			yield break;
		}

		try
		{
			foreach (KeyValuePair<string, object> data in responseDataDic)
			{
				if (data.Key == "use_status")
				{
					// Only the use_status key is read; its value is converted to int and compared
					// with ReleaseExchangeStatus.
					this.useStatus = System.Convert.ToInt32(data.Value);
				}
			}

			isDone = true;
		}
		catch (KeyNotFoundException ex)
		{
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(ex.StackTrace);
		}
		isDone = true;
	}

	private IEnumerator StartPostGachaRelease()
	{
		yield return StartCoroutine(this.Using(sendGachaSeriesId));
		if (useStatus == (int)ReleaseExchangeStatus.Release)
		{
			gachaReleaseSuccess();
		}
		else
		{
			int releaseStatus = useStatus;
			gachaPlayFailure(releaseStatus);
		}
	}

	private void gachaReleaseSuccess()
	{
		MessagePopup.Format format = new MessagePopup.Format();
		string bgText = string.Format(Message.GachaReleaseSuccess, gachaEventTitle);
		format.SetButton(Message.GachaReleaseGoEventTop, delegate()
		{
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
		});
		// Passes a null callback, so only the button leads to the event top scene.
		CommonPopupManager.ShowSmallPopupMessage(bgText, null, 20, format, false, false, "[0e1438]");
	}

	/// <summary>
	/// The implicit values Release = 0, Failed = 1 and Impossible = 2 are what the use_status codes
	/// are compared with.
	/// </summary>
	private enum ReleaseExchangeStatus
	{
		Release,
		Failed,
		Impossible
	}

	private void gachaPlayFailure(int releaseStatus)
	{
		var msg = string.Empty;
		SceneName nextScene = SceneName.GachaEventTopScene;
		// A status other than Failed or Impossible keeps an empty message and returns to
		// GachaEventTopScene.
		switch (releaseStatus)
		{
			case (int)ReleaseExchangeStatus.Failed:
				msg = Message.GachaReleaseFailed;
				nextScene = SceneName.GachaEventTopScene;
				break;
			case (int)ReleaseExchangeStatus.Impossible:
				msg = Message.GachaReleaseImpossible;
				nextScene = SceneName.GachaEventItemListScene;
				break;
		}
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.OK, delegate()
		{
			StartCoroutine(CommonSceneManager.LoadScene(nextScene));
		});
		CommonPopupManager.ShowSmallPopupMessage(msg, delegate()
		{
			StartCoroutine(CommonSceneManager.LoadScene(nextScene));
		}, 20, format, false, false, "[0e1438]");
	}

	public void OnCloseButton()
	{
		// isClose limits ClosePopup to one call.
		if (isClose)
		{
			return;
		}
		CommonPopupManager.ClosePopup();
		isClose = true;
	}

	private Color GetColor(string colorCode)
	{
		Color result;
		ColorUtility.TryParseHtmlString(colorCode, out result);
		return result;
	}
}
