/*
 * Waits for the ranking data coroutine to finish, then instantiates the Ranking layout prefab as a
 * child of this object, with zero local position and unit scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankingTabController : MonoBehaviour
{
	private IList<RankingDto> list = new List<RankingDto>();

	private void Awake()
	{
	}

	private void Start()
	{
		StartCoroutine(StartTask());
	}

	private IEnumerator StartTask()
	{
		// Because the nested coroutine is yielded, the layout is only built once loading has
		// completed.
		yield return StartCoroutine(RankingTabDao.Using());
		CreateLayout();
		yield break;
	}

	private void CreateLayout()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Scene/Home/Layout/Ranking"));
		gameObject.name = "Ranking";
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
	}
}
