/*
 * A plain text chat row: Set replaces the label text, _Height is the label's current height, and a
 * tap is forwarded to ChatController.
 */
using UnityEngine;

public class ChatNormalLine : MonoBehaviour
{
    [SerializeField]
    private UILabel _label_text;

    public float _Height
    {
        get
        {
            return _label_text.height;
        }
    }

    public void Set( string text )
    {
        _label_text.text = text;
    }

    public void OnTap()
    {
        ChatController.Singleton().OnTapAnyWhere();
    }
}
