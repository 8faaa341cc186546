/*
 * Wraps Unity's HTML color parsing, discarding whether the parse succeeded.
 */
using UnityEngine;

public static class ColorsUtility {

    public static Color GetColor(string colorCode) {
        Color color;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }
}
