/*
 * Owns the scroll view that lists novel rows. Text is split by StringUtility.SubstringAtCount at
 * _ColumMax into rows, while spacers and outside objects join the same grid, and a running counter
 * names every child in order. When scrolling stops on a centered object it raises OnCenterChanged,
 * which NovelController and each NovelScrollItem subscribe to. Clear removes every row and resets
 * the scroll position over several frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ScriptEngine;

public class NovelDialog : MonoBehaviour
{
    private static NovelDialog _Instance = null;

    private SelectChoiceHandler _OnSelectChoice;
    private List<ArticleChoice> _Choices = new List<ArticleChoice>();
    private List<GameObject> _ChoiceObjects;

    [SerializeField]
    private UIScrollView _ScrollView;
    [SerializeField]
    private Transform _Grid;
    [SerializeField]
    private UIScrollBar _ScrollBar;

    [SerializeField]
    private GameObject _Indicator;
    [SerializeField]
    private GameObject _DisableMask;
    private bool _isAdding = false;
    private bool _isDragStart = false;

    [SerializeField]
    private UICenterOnChild _CenterChildComp;

    [SerializeField]
    private UILabel _StoryTitle;

    /// <summary>
    /// Shared counter for row names; only Clear resets it, so names keep counting up after selector
    /// rows are destroyed.
    /// </summary>
    public int _count = 0;
    private string _FullText;
    private float _StreamCount;

    private float _StreamWait = 5f;
    private float _StreamSpeed = 25f;

    const string PATH_ITEM = "ScriptEngineNovel/NovelScrollItem";
    /// <summary>
    /// Width handed to the splitter for each text row.
    /// </summary>
    public int _ColumMax = 23;

    public UITexture _BackGroundImg;

    

    public static NovelDialog Singleton()
    {
        if (_Instance == null)
        {
            _Instance = (NovelDialog)GameObject.FindObjectOfType<NovelDialog>();
        }

        return _Instance;
    }


    public event System.Action OnShownFullText;

    
    public void SetBackgroundImg(string img_full_path)
    {
        _BackGroundImg.mainTexture = FileUtility.Texture2DFromFile(img_full_path, 0, 0);
    }

    void Start()
    {

    }

    public void LoadtoSelector()
    {

    }

    public delegate void CenterChangedHandler(GameObject center_child);

    public event CenterChangedHandler OnCenterChanged;

    void Awake()
    {
        // Hooking the scroll view's stop notification is what turns a finished scroll into an
        // OnCenterChanged event.
        _ScrollView.onStoppedMoving = new UIScrollView.OnDragNotification(onStoppedMoving);
    }

    public void DisableScroll()
    {
        _ScrollView.enabled = false;
    }

    public void EnableScroll()
    {
        _ScrollView.enabled = true;
    }

    private void onStoppedMoving()
    {

        if (OnCenterChanged != null)
        {
            // Nothing is raised when there is no subscriber or no child is centered.
            if (_ScrollView.centerOnChild.centeredObject != null)
            {
                OnCenterChanged(_ScrollView.centerOnChild.centeredObject);    
            }
        }

    }

    public GameObject GetCenterLine()
    {
        // Reads the serialized _CenterChildComp rather than _ScrollView.centerOnChild.
        return _CenterChildComp.centeredObject;
    }

    public void Clear()
    {
        StartCoroutine(Clear_Core());
    }

    IEnumerator Clear_Core()
    {

        // Children are destroyed immediately so the grid no longer lists them when it repositions
        // on a later frame.
        List<Transform> children = _Grid.GetComponent<UIGrid>().GetChildList();
        foreach (Transform tr in children)
        {
            DestroyImmediate(tr.gameObject, false);
        }

        _count = 0;
        // Each yield waits one frame: first the grid repositions with no children, then the view
        // resets and the bar goes to 1, and on the next frame the bar is set to 0.
        yield return null;

        _Grid.GetComponent<UIGrid>().repositionNow = true;
        yield return null;

        _ScrollView.ResetPosition();
        _ScrollBar.value = 1f;

        yield return null;
        _ScrollBar.Set(0f);

        // Clearing the panel's clip offset and the view's local position puts the content back at
        // its origin.
        _ScrollView.gameObject.GetComponent<UIPanel>().clipOffset = new Vector2(0,0);
        _ScrollView.transform.localPosition = new Vector3(0, 0, 0);

    }

    public void SetTitle(string title)
    {
        _StoryTitle.text = title;
    }


    /// <summary>
    /// 一番最初のオブジェクトを返す
    /// </summary>
    /// <param name="line_data"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public GameObject AddChild(Line line_data, string msg)
    {
        // Each piece becomes its own row carrying the same Line, so centering any wrapped row
        // reaches that line's BGM.
        var list = StringUtility.SubstringAtCount(msg, this._ColumMax);
        int i = 0;
        GameObject firstLine = null;
        foreach (string str in list)
        {

            GameObject prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PATH_ITEM));
            prefab.transform.parent = _Grid;
            prefab.transform.localScale = Vector3.one;
            prefab.GetComponent<NovelScrollItem>().Set(str, line_data);
            prefab.name = "line_" + _count;
            _Grid.GetComponent<UIGrid>().repositionNow = true;

            _count++;

            if (i == 0)
            {
                firstLine = prefab;
            }
            i++;
        }
        // Null when the splitter returns no pieces.
        return firstLine;
    }

    public void AddChild(GameObject obj)
    {
        // Objects made elsewhere, such as selector items and the next-chapter prompt, join the
        // grid as ordinary rows.
        obj.transform.parent = _Grid;
        obj.transform.localScale = Vector3.one;
        obj.name = "line_" + _count;
        _Grid.GetComponent<UIGrid>().repositionNow = true;

        _count++;
    }

    public GameObject AddEmpty()
    {
        // A bare GameObject with no NovelScrollItem, so centering on it never changes the BGM.
        GameObject obj = new GameObject();
        obj.transform.parent = _Grid;
        obj.transform.localScale = Vector3.one;
        obj.name = "Empty_" + _count;
        _Grid.GetComponent<UIGrid>().repositionNow = true;

        _count++;

        return obj;
    }

    public GameObject AddEmpty(Line line_data)
    {

        // Unlike AddEmpty(), this spacer is a real row with blank text and the line's data, so
        // centering on it can start that line's BGM.
        GameObject prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PATH_ITEM));
        prefab.transform.parent = _Grid;
        prefab.transform.localScale = Vector3.one;
        prefab.name = "Empty_" + _count;
        prefab.GetComponent<NovelScrollItem>().Set(string.Empty, line_data);
        _Grid.GetComponent<UIGrid>().repositionNow = true;

        _count++;

        return prefab;
    }









    public GameObject GetEndOfChild()
    {
        // The last child in transform order is the most recently added row; NovelController
        // compares it with the centered row to detect the end.
        if (_Grid.childCount == 0)
        {
            return null;
        }
        else
        {
            Transform tr = _Grid.GetChild(_Grid.childCount - 1);
            return tr.gameObject;
        }


    }


}
