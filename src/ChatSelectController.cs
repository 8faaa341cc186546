/*
 * Builds the choice buttons for a script selector inside ChatDialog and reports the picked index
 * through the handler passed with it. ShowSelector keeps only the ArticleChoice units, adds a
 * spacer and an item prefab per choice, and starts the dialog's scroll. A ChatSelectItem tap calls
 * SelectChoice, which destroys the items before calling the handler. The status flag blocks a
 * second selector while one is showing.
 */
using System.Collections.Generic;
using UnityEngine;

//選択肢コントローラー
public class ChatSelectController : MonoBehaviour
{
    const string PATH_SELECTOR_ITEM = "Prefabs/Scene/ChatPlay/ChatSelectItem";

    //選択結果を伝えるデリゲートコールバック
    ScriptEngine.SelectChoiceHandler _OnSelectChoice;

    /// <summary>
    /// 生成した選択肢オブジェクト
    /// </summary>
    private List<GameObject> _ChoiceObject;

    private static ChatSelectController _Instance = null;
    public static ChatSelectController Singleton()
    {
        if (_Instance == null)
        {
            _Instance = GameObject.FindObjectOfType<ChatSelectController>();
        }
        return _Instance;
    }

    //--------------------------------------------------------------

    // ノーベルデータから選択肢を作成して表示する
    enum status
    {
        none, showing,
    }
    status _Status = status.none;
    List<ScriptEngine.ArticleChoice> _Choices = new List<ScriptEngine.ArticleChoice>();
    int _SelectedIndex = -1;

    public void ShowSelector( ScriptEngine.ArticleSelector selector, ScriptEngine.SelectChoiceHandler h )
    {
        // A second call while choices are showing is ignored, and the first handler stays in
        // place.
        if (_Status == status.showing) return;

        if (_Choices == null) _Choices = new List<ScriptEngine.ArticleChoice>();

        _OnSelectChoice = h;
        _Choices.Clear();
        foreach (var unit in selector.Units)
        {
            var ch = unit as ScriptEngine.ArticleChoice;
            if (ch != null) _Choices.Add(ch);
        }

        int itemsCount = _Choices.Count;
        if (_ChoiceObject == null) _ChoiceObject = new List<GameObject>();
        _ChoiceObject.Clear();

        // Each choice adds two rows, an AddEmpty spacer and the item at height 50, so three
        // choices add six rows. The index i given to the item is its position in _Choices, and
        // that same index is returned to the handler.
        for (int i = 0; i < itemsCount; i++)
        {
            // 上部にSpace入れ
            ChatDialog.Singleton().AddEmpty();

            // 選択肢表示
            var prefab = Resources.Load<GameObject>(PATH_SELECTOR_ITEM);
            var clon = Instantiate(prefab);
            ChatDialog.Singleton().AddChild(clon, 50f);
            var ch_str = _Choices[i].Text;
            clon.GetComponent<ChatSelectItem>().Set(ch_str, i);
            _ChoiceObject.Add(clon);
        }

        _Status = status.showing;

        StartCoroutine(ChatDialog.Singleton().AddScroll());
    }

    /// <summary>
    /// The status is reset before the handler runs, so the handler can open a new selector. Only
    /// the items in _ChoiceObject are destroyed; the spacers stay in the dialog.
    /// </summary>
    public void SelectChoice(int index)
    {
        HideSelectors();
        _OnSelectChoice(index);
    }

    // 選択肢の削除
    private void HideSelectors()
    {
        _Status = status.none;
        foreach (var obj in _ChoiceObject)
        {
            Destroy(obj);
        }
        _ChoiceObject.Clear();
    }
}
