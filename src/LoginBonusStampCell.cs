/*
 * Displays one day cell of a login bonus stamp card. Init selects the background and day label
 * that match type and sets whether the stamp is visible. PlayStampAnimation and ShowStampImmediate
 * then reveal the stamp with or without animation.
 */
using UnityEngine;

/// <summary>
/// ログインボーナスセットのスタンプ押下済み表示
/// </summary>
public class LoginBonusStampCell : MonoBehaviour
{
	[SerializeField]
	private GameObject[] backgroundObjList;
	[SerializeField]
	private UILabel[] dayLabelList;
	[SerializeField]
	private UISprite stampSprite;
	[SerializeField]
	private UnityEngine.Animation thisAnimation;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int type, int day, bool stamped)
    {
		for (int i = 0; i < backgroundObjList.Length; i++) 
		{
			// type is an index into both arrays. Only the matching background is active, and a
			// type outside the array range hides them all.
			backgroundObjList[i].gameObject.SetActive(i == type);
		}

		for (int i = 0; i < dayLabelList.Length; i++)
		{
			if (i == type)
			{
				// Only the label at index type gets the day number; the others keep their existing
				// text.
				dayLabelList[i].text = day.ToString();
			}
		}

		// Stamped days show the stamp at once; unstamped days wait for one of the two methods
		// below.
		stampSprite.gameObject.SetActive(stamped);
	}

    /// <summary>
    /// スタンプアニメーション
    /// </summary>
    public void PlayStampAnimation()
    {
		thisAnimation.Play();
    }

    /// <summary>
    /// スタンプアニメーション即座に表示
    /// </summary>
    public void ShowStampImmediate()
    {
		stampSprite.gameObject.SetActive(true);
	}
}
