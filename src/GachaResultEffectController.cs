/*
 * Init stores the list and callbacks and starts PlayTask, which shows each item through the chara
 * view in turn. SkipToFinish replaces that coroutine with one that shows only the last item. Both
 * paths end in Finish, which sets _isFinished and opens the multi-result popup when there is more
 * than one item. Finish then calls onFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガシャ結果の演出。獲得アイテムを1件ずつキャラビューに表示し、表示ごとに獲得件数を進める。
/// 複数獲得時は最後に獲得一覧ポップアップを出す。
/// </summary>
public class GachaResultEffectController : MonoBehaviour
{
	/// <summary>獲得アイテム/キャラ表示</summary>
	[SerializeField]
	private GachaResultCharaViewController _charaView;

	/// <summary>1件あたりの表示時間</summary>
	[SerializeField]
	private float _itemInterval = 1.5f;

	private IList<GetItemInfoDto> _itemList;
	private Action _onFinish;
	private Action<GetItemInfoDto> _onClickItemIcon;
	private Action<int> _addItemCount;
	private bool _isFinished;

	/// <summary>
	/// 演出開始
	/// </summary>
	public void Init(IList<GetItemInfoDto> itemList, Action onFinish, Action<GetItemInfoDto> onClickItemIcon, Action<int> addItemCount)
	{
		_itemList = itemList;
		_onFinish = onFinish;
		_onClickItemIcon = onClickItemIcon;
		_addItemCount = addItemCount;
		_isFinished = false;
		StartCoroutine(PlayTask());
	}

	private IEnumerator PlayTask()
	{
		for (int i = 0; i < _itemList.Count; i++)
		{
			yield return StartCoroutine(_charaView.SetInfo(_itemList[i], _onClickItemIcon));
			if (_addItemCount != null)
			{
				// Reports the count shown so far: with 3 items the calls are 1, 2 and 3, each
				// after that item's view finishes.
				_addItemCount(i + 1);
			}
			yield return new WaitForSeconds(_itemInterval);
		}
		Finish();
	}

	/// <summary>
	/// スキップ：最後のアイテムを表示して演出を終える
	/// </summary>
	public void SkipToFinish()
	{
		if (_isFinished || _itemList == null)
		{
			return;
		}
		// Stops PlayTask and every other coroutine this component started, so no later items
		// appear after the skip.
		StopAllCoroutines();
		StartCoroutine(SkipTask());
	}

	private IEnumerator SkipTask()
	{
		if (_itemList.Count > 0)
		{
			yield return StartCoroutine(_charaView.SetInfo(_itemList[_itemList.Count - 1], _onClickItemIcon));
		}
		if (_addItemCount != null)
		{
			// Reports the full count, including 0 for an empty list.
			_addItemCount(_itemList.Count);
		}
		Finish();
	}

	private void Finish()
	{
		_isFinished = true;
		// 複数獲得時は獲得アイテム一覧を表示
		if (_itemList.Count > 1)
		{
			GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>(PortalConfig.POPUP_GACHA_MULTI_RESULT));
			popup.GetComponent<GachaEventResultPopup>().ShowGachaResultPopup();
		}
		if (_onFinish != null)
		{
			_onFinish();
		}
	}
}
