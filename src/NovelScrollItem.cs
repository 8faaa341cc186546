/*
 * One row of the novel scroll list: it shows a piece of text and keeps the Line it came from,
 * which NovelController reads through m_data to choose the BGM for a centered row. It stays
 * subscribed to the dialog's center-change event while it exists.
 */
using UnityEngine;
using ScriptEngine;

public class NovelScrollItem : MonoBehaviour
{

    [SerializeField]
    private UILabel _label;
    [SerializeField]
    private UISprite _sprite;

    private Line _data = null;

    public Line m_data
    {
        get
        {
            return _data;
        }
    }

    void Start()
    {
        NovelDialog.Singleton().OnCenterChanged += NovelScrollItem_OnCenterChanged;
    }

    void OnDestroy()
    {
        // Unsubscribing on destroy stops the dialog's event from keeping handlers of destroyed
        // rows.
        NovelDialog.Singleton().OnCenterChanged -= NovelScrollItem_OnCenterChanged;
    }

    void NovelScrollItem_OnCenterChanged(GameObject center_child)
    {

    }

    public void SetColor(Color color)
    {
        if (_sprite != null)
        {
            _sprite.color = new Color(255.0f / 255.0f, 0, 0, 1.0f);
        }

    }


    public void Set(string text, Line data)
    {

        if (_label != null)
        {
            _label.text = text;
        }

        _label.text = text;
        _data = data;
    }





}
