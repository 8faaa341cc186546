/*
 * One selectable choice row: Set stores the label text and the choice's index, and the button
 * handler sends that index to NovelSelectController.
 */
using UnityEngine;
using ScriptEngine;

public class NovelSelectItem : MonoBehaviour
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
        NovelSelectController.Singleton().SelectChoice(_index);
    }
}
