/*
 * Shows an inner-voice cloud whose bubble height follows its label, and sends taps on it to
 * ChatController.
 */
using UnityEngine;

public class ChatCloud : MonoBehaviour
{
	[SerializeField] private UIWidget _fukidashiSprite;
	[SerializeField] private UILabel _label_text;

	public float _Height
	{
		get
		{
			return _fukidashiSprite.height + 50;
		}
	}

	public void Set ( string text )
	{
		_label_text.text = ChatController.RemoveKakko ( text );
		
		// The bubble height is half the label height plus 50, so a 200-high label gives 150 and
		// _Height returns 200.
		_fukidashiSprite.height = _label_text.height / 2 + 50;
	}

	public void OnTap ()
	{
		ChatController.Singleton ().OnTapAnyWhere ();
	}
}
