/*
 * Setting MainController destroys any earlier tree and builds a new one under the controller, or
 * at the scene root when the controller is not a Component. The static fields keep the built text
 * box, labels, selector, error label and layer map so the drawing methods can reach them. Until a
 * build has run, ShowTextBox, ShowGraphics, SetText, HideSelector and ShowError return at once,
 * and SetImage finds no layer. Child, Label and Button are the shared building blocks, and the
 * dialogs build their panels with them too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ScriptEngine.Site;

namespace ScriptEngine
{
/// <summary>
/// Builds the engine's objects under the site controller that registers itself as
/// MainController: "ScriptEngine" with the StoryHandler and the engine's dialogs, and
/// "ScriptEngineGraphicsRoot" with the picture layers, the text box, the selector and the error
/// line. The rest of the engine draws through the methods here.
/// </summary>
public static class HierarchyBuilder
{
    /// <summary>
    /// Besides triggering the build, ShowSelector reads this as a ScriptEngineController to learn
    /// which choices are paid.
    /// </summary>
    static IController _MainController;
    static GameObject _Root;
    static GameObject _Graphics;
    static GameObject _TextBox;
    static UILabel _Name;
    static UILabel _Text;
    static GameObject _Selector;
    static UILabel _Error;
    /// <summary>
    /// Keyed by the names in LAYERS and cleared and refilled on each build.
    /// </summary>
    static Dictionary<string, UITexture> _Layers = new Dictionary<string, UITexture>();

    /// <summary>Picture layers from back to front.</summary>
    static readonly string[] LAYERS = { "back", "left", "right", "accessory_1", "accessory_2" };

    public static IController MainController {
        get { return _MainController; }
        set {
            _MainController = value;
            // Each assignment rebuilds, even with the same controller.
            Build(value as Component);
        }
    }

    static void Build(Component site) {
        if (_Root != null) {
            // The old tree takes its StoryHandler and dialogs with it. Each new dialog's Awake
            // runs when AddComponent adds it, and it points its singleton at the new instance.
            UnityEngine.Object.Destroy(_Root);
        }
        // Cleared so no entry points at a texture in the destroyed tree.
        _Layers.Clear();
        _Root = Child(site != null ? site.transform : null, "ScriptEngine");
        _Graphics = Child(_Root.transform, "ScriptEngineGraphicsRoot");
        // Children are created in LAYERS order, from back to front.
        foreach (string l in LAYERS) {
            _Layers[l] = Child(_Graphics.transform, "Layer_" + l).AddComponent<UITexture>();
        }
        // Null text gives the text box no label of its own. A tap anywhere on it goes to
        // StoryHandler.OnPressAnywhere.
        _TextBox = Button(_Graphics.transform, "TextBox", null, () => StoryHandler.Singleton().OnPressAnywhere());
        _Name = Label(_TextBox.transform, "Name", string.Empty);
        _Text = Label(_TextBox.transform, "Text", string.Empty);
        Button(_TextBox.transform, "MenuButton", "MENU", () => {
            // Looked up on each tap, so a missing menu makes the button do nothing.
            if (NMenuSocialDialog.Singleton() != null) {
                NMenuSocialDialog.Singleton().Show();
            }
        });
        _Selector = Child(_Graphics.transform, "Selector");
        _Error = Label(_Graphics.transform, "Error", string.Empty);
        // Stays hidden until ShowError is called.
        _Error.gameObject.SetActive(false);

        _Root.AddComponent<StoryHandler>();
        Child(_Root.transform, "MaskingTransitionPlayer").AddComponent<MaskingTransitionPlayer>();
        Child(_Root.transform, "NFinishDialog").AddComponent<NFinishDialog>();
        Child(_Root.transform, "NSecretDialog").AddComponent<NSecretDialog>();
        Child(_Root.transform, "NLoveDialog").AddComponent<NLoveDialog>();
        Child(_Root.transform, "NOptionSocialDialog").AddComponent<NOptionSocialDialog>();
        Child(_Root.transform, "NJumpDialog").AddComponent<NJumpDialog>();
        Child(_Root.transform, "NHistoryDialog").AddComponent<NHistoryDialog>();
        // The menu's panel and buttons are built here, and each button calls one of the menu's
        // press handlers.
        NMenuSocialDialog menu = Child(_Root.transform, "NMenuSocialDialog").AddComponent<NMenuSocialDialog>();
        menu.ObjectPanel = Child(menu.transform, "Panel");
        Button(menu.ObjectPanel.transform, "Option", "OPTION", menu.OnPressOption);
        Button(menu.ObjectPanel.transform, "History", "HISTORY", menu.OnPressHistory);
        Button(menu.ObjectPanel.transform, "Auto", "AUTO", menu.OnPressAuto);
        Button(menu.ObjectPanel.transform, "Skip", "SKIP", menu.OnPressSkip);
        Button(menu.ObjectPanel.transform, "Fast", "FAST", menu.OnPressFast);
        Button(menu.ObjectPanel.transform, "Back", "BACK", menu.OnPressBack);
        Button(menu.ObjectPanel.transform, "Mypage", "MYPAGE", menu.OnPressMypage);
    }

    public static GameObject Child(Transform parent, string name) {
        var go = new GameObject(name);
        if (parent != null) {
            // Setting parent keeps the world transform, so the local scale is reset to one
            // afterwards.
            go.transform.parent = parent;
            go.transform.localScale = Vector3.one;
        }
        return go;
    }

    public static UILabel Label(Transform parent, string name, string text) {
        UILabel l = Child(parent, name).AddComponent<UILabel>();
        l.text = text;
        return l;
    }

    /// <summary>
    /// An object that runs action when tapped, with a label when text is given.
    /// </summary>
    public static GameObject Button(Transform parent, string name, string text, Action action) {
        GameObject go = Child(parent, name);
        // The collider lets the object be tapped; ButtonAction receives the OnClick message and
        // runs the action.
        go.AddComponent<BoxCollider>();
        go.AddComponent<ButtonAction>().Action = action;
        // Only null skips the label. An empty string still makes one, which the option dialog
        // fills in later through GetComponentInChildren.
        if (text != null) {
            Label(go.transform, "Label", text);
        }
        return go;
    }

    /// <summary>
    /// Shown in normal mode, placed and coloured as the site's TextBoxConfig says.
    /// </summary>
    public static void ShowTextBox(bool show) {
        if (_TextBox == null) {
            return;
        }
        _TextBox.SetActive(show);
        // Position and colour are applied again on every call, even when hiding.
        _TextBox.transform.localPosition = TextBoxConfig.Instance.Position;
        _Text.color = TextBoxConfig.Instance.TextColor;
    }

    public static void ShowGraphics() {
        if (_Graphics != null) {
            _Graphics.SetActive(true);
        }
    }

    public static void SetText(string speaker, string text) {
        if (_Text == null) {
            return;
        }
        _Name.text = speaker ?? string.Empty;
        _Text.text = text ?? string.Empty;
    }

    public static void SetImage(string place, string name, Texture2D texture) {
        UITexture layer;
        // A null or unknown place is ignored.
        if (place == null || !_Layers.TryGetValue(place, out layer)) {
            return;
        }
        layer.mainTexture = texture;
        // For example, place "left" with picture "girl" gives "Layer_left:girl"; a null texture
        // gives "Layer_left".
        layer.name = "Layer_" + place + (texture != null ? ":" + name : string.Empty);
    }

    /// <summary>
    /// One button a choice, "Choice0".., each passing its index to select. A selector with paid
    /// choices (the site's ScriptEngineController.GetPayChoice) takes the PAY style: a paid choice
    /// shows its SelectPayEffect and, unless already consumed, goes to the site's SelectPay.
    /// </summary>
    public static void ShowSelector(ArticleSelector selector, Action<int> select) {
        HideSelector();
        var site = _MainController as ScriptEngineController;
        // Counts only ArticleChoice units, so index matches the index among choices that
        // Player.Select takes.
        int i = 0;
        foreach (Unit u in selector.Units) {
            var c = u as ArticleChoice;
            if (c == null) {
                continue;
            }
            // Copied to a local per choice so each closure keeps its own index.
            int index = i++;
            // Null when the controller is not a ScriptEngineController or gives no pay entry for
            // this index.
            IDictionary<string, object> pay = site != null ? site.GetPayChoice(index) : null;
            int heart = pay != null ? Convert.ToInt32(pay["heart"]) : 0;
            // Both values go through Convert.ToInt32, so any boxed numeric type is accepted.
            bool consumed = pay != null && Convert.ToInt32(pay["consumed_flag"]) != 0;
            GameObject b = Button(_Selector.transform, "Choice" + index, c.Text, () => {
                // An unconsumed paid choice goes to SelectPay with its heart count instead of
                // select.
                if (pay != null && !consumed) {
                    site.SelectPay(index, heart);
                } else {
                    select(index);
                }
            });
            b.GetComponentInChildren<UILabel>(true).color = SelectorConfig.Instance.TextColor;
            if (pay != null) {
                // The effect prefab is instantiated as a child of the choice button.
                GameObject effect = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/ScriptEngine/SelectPayEffect"), b.transform);
                effect.GetComponent<SelectPayEffect>().Show(consumed, heart, ScriptEngineController.CouponInfoList.Count > 0);
            }
        }
    }

    public static void HideSelector() {
        if (_Selector == null) {
            return;
        }
        // The children are gathered first and then destroyed. Destroy takes effect at the end of
        // the frame, so the old buttons stay until then.
        var children = new List<GameObject>();
        foreach (Transform t in _Selector.transform) {
            children.Add(t.gameObject);
        }
        foreach (GameObject go in children) {
            UnityEngine.Object.Destroy(go);
        }
    }

    public static void ShowError(string message) {
        if (_Error == null) {
            return;
        }
        _Error.text = message;
        // The colour is read from ErrorConfig on each call.
        _Error.color = ErrorConfig.Instance.TextColor;
        _Error.gameObject.SetActive(true);
    }
}

/// <summary>
/// Runs its action when the object is tapped.
/// </summary>
public class ButtonAction : MonoBehaviour
{
    public Action Action;

    void OnClick() {
        // A button made without an action does nothing when tapped.
        if (Action != null) {
            Action();
        }
    }
}
}
