/*
 * Shows a story choice as rows in NovelDialog and reports the picked index through the handler it
 * was given. ShowSelector keeps the ArticleChoice units of a selector, adds a spacer and a
 * NovelSelectItem row for each one, and records both so HideSelectors can destroy them. While a
 * selector is showing, another one is dropped until a choice is picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ScriptEngine;

public class NovelSelectController : MonoBehaviour
{


    private static NovelSelectController _Instance = null;
    const string PATH_SELECTOR_ITEM = "ScriptEngineNovel/NovelSelectItem";

    private SelectChoiceHandler _OnSelectChoice;
    private List<ArticleChoice> _Choices = new List<ArticleChoice>();
    private List<GameObject> _ChoiceObjects;

    enum status
    {
        none,
        showing,
    }

    private int _SelectedIndex = -1;
    private status _Status = status.none;

    public static NovelSelectController Singleton()
    {
        if (_Instance == null)
        {
            _Instance = (NovelSelectController)GameObject.FindObjectOfType(typeof(NovelSelectController));
        }

        return _Instance;
    }

    public void ShowSelector(ArticleSelector selector, SelectChoiceHandler h)
    {

        if (_Status == status.showing)
        {
            return;
        }


        if (_Choices == null)
        {
            _Choices = new List<ArticleChoice>();
        }
        _OnSelectChoice = h;

        _Choices.Clear();

        _SelectedIndex = -1;

        foreach (Unit v in selector.Units)
        {

            // Units of other types are skipped, so indexes count only choices; e.g. units [choice,
            // other, choice] give indexes 0 and 1.
            ArticleChoice choice = v as ArticleChoice;
            if (choice != null)
            {
                _Choices.Add(choice);
            }
        }

        int c = _Choices.Count;


        if (_ChoiceObjects == null)
        {
            _ChoiceObjects = new List<GameObject>();
        }

        _ChoiceObjects.Clear();


        for (int i = 0; i < c; ++i)
        {
            //あき行いれる
            GameObject empty = NovelDialog.Singleton().AddEmpty();
            _ChoiceObjects.Add(empty);

            GameObject prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PATH_SELECTOR_ITEM));
            NovelDialog.Singleton().AddChild(prefab);
            string text = _Choices[i].Text;
            // This index comes back through NovelSelectItem to SelectChoice and on to the handler.
            prefab.GetComponent<NovelSelectItem>().Set(text, i);
            _ChoiceObjects.Add(prefab);
        }


        _Status = status.showing;

    }


    public void SelectChoice(int index)
    {
        // Hiding first resets the status, so a selector shown from inside the handler is not
        // dropped.
        HideSelectors();
        _OnSelectChoice(index);
    }

    void HideSelectors()
    {
        _Status = status.none;

        foreach (GameObject obj in _ChoiceObjects)
        {
            Destroy(obj);
        }

        _ChoiceObjects.Clear();
    }





}
