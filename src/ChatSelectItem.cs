/*
 * One choice button. Set stores its index and text; a tap clears the restart flag and sets the
 * selected flag in SessionData, then passes the index to ChatSelectController.SelectChoice.
 */
using UnityEngine;

public class ChatSelectItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _label;

    private int _index;

    public void Set(string str, int index)
    {
        _index = index;
        _label.text = str;
    }

    public void Button_Selected()
    {
        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, false);
        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_SELECTED_FLAG, true);

        ChatSelectController.Singleton().SelectChoice(_index);
    }
}
