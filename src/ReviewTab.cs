/*
 * Loads review data through SearchCommentDao when the object starts. After that coroutine ends, it
 * places a Comment layout prefab under this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReviewTab : MonoBehaviour
{
	[SerializeField]
	private GameObject commentPanel;

	IList<RecommendReviewListDto> list = new List<RecommendReviewListDto>();

	void Awake()
	{
		
	}

	void Start()
	{
		// おすすめレビュー・レビュー一覧の取得
		StartCoroutine(StartTask());
	}


	private IEnumerator StartTask()
	{
		yield return StartCoroutine(SearchCommentDao.Using(null, null));

		// レイアウト生成
		CreateLayout();
	}

	private void CreateLayout()
	{
		// レビュー画面
		var comment = (GameObject)Instantiate(Resources.Load("Prefabs/Scene/Home/Layout/Comment"));
		comment.name = "Comment";
		// The prefab sits at the local origin with unit scale, so it takes this object's
		// placement.
		comment.transform.parent = transform;
		comment.transform.localPosition = new Vector3(0f, 0f, 0f);
		comment.transform.localScale = new Vector3(1f, 1f, 1f);
	}
}
