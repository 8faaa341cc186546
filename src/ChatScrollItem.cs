/*
 * Holds the script line shown by one scroll row. It subscribes to ChatDialog's OnCenterChanged
 * from Start until OnDestroy; the handler body is empty.
 */
using UnityEngine;

public class ChatScrollItem : MonoBehaviour
{
    ScriptEngine.Line _data = null;
    public ScriptEngine.Line m_data { get { return _data; } }

    void Start()
    {
        ChatDialog.Singleton().OnCenterChanged += ChatScrollItem_OnCenterChanged;
    }

    void OnDestroy()
    {
        ChatDialog.Singleton().OnCenterChanged -= ChatScrollItem_OnCenterChanged;
    }

    private void ChatScrollItem_OnCenterChanged(GameObject center_child)
    {
    }

    public void Set(ScriptEngine.Line data)
    {
        _data = data;
    }
}
