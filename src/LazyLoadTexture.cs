/*
 * Defers an image download until the object is first rendered. OnWillRenderObject starts one
 * request. When a non-null texture arrives, the component removes its renderer, passes the texture
 * to the callback set by SetUrl, and destroys itself.
 */
using UnityEngine;
using System;

public class LazyLoadTexture : MonoBehaviour {

	private SpriteRenderer mRenderer;
	private string mImageUrl;
	private Action<Texture2D> mCallBack;
	private bool isRequest;
	private bool isSuccess;

	private void Awake()
	{
		if (gameObject.GetComponent<SpriteRenderer> () == null)
		{
			mRenderer = gameObject.AddComponent<SpriteRenderer> ();
		}
	}

	public void SetUrl(string url,Action<Texture2D> callback)
	{
		mImageUrl = url;
		mCallBack = callback;
	}
	private void OnEnable()
	{
		// If the texture has not loaded, re-enabling resets the flag so the next render starts
		// another request.
		if (!isSuccess)
		{
			isRequest = false;
		}
	}

	private void OnWillRenderObject()
	{
		if (!isRequest)
		{
			isRequest = true;
			if (!isSuccess)
			{
				GetTexture ();
			}
		}
	}
	private void GetTexture()
	{
		if (mImageUrl != null && mImageUrl != string.Empty) {
			StartCoroutine (CommonWebRequest.Texture (mImageUrl, (texture) => {
				if(texture != null)
				{
					isSuccess = true;
					if(mRenderer != null)
					{
						Destroy(mRenderer);
					}
					mCallBack(texture);
					Destroy(this);
				}
			}, 0, 0));
		}
	}
}
