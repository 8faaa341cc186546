/*
 * Copies FillAmount onto the same object's UISprite, also in edit mode, writing only when it
 * differs from the last value applied.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class FillAmountUpdater : MonoBehaviour
{
	[Range(0, 1)]
	public float FillAmount;//反映させる値

	private float Value;//キープした値

	private UISprite Sprite;

	private void Awake()
	{
		Sprite = GetComponent<UISprite>();
	}

	private void Update()
	{
		//値が変化した場合
		if (Value != FillAmount)
		{
			//fill amountを適用
			Sprite.fillAmount = FillAmount;

			//値を更新
			Value = FillAmount;
		}
	}

}
