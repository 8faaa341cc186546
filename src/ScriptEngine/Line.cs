using System.Collections.Generic;
using UnityEngine;

namespace ScriptEngine
{
public delegate bool ShowFullTextHandler();
public delegate bool IsFullTextShownHandler();
public delegate void SetTextOptionHandler(float speed, float wait, Color color);
public delegate void ShowDialogHandler(bool isShow);
public delegate void ConfigHandler(Config config);
public delegate void SelectChoiceHandler(int index);
public delegate void ShowNovelLinesHandler(NovelBlockData d);
public delegate void ShowChatLinesHandler(ChatBlockData d);
public delegate void FinishSettingHandler(FinishSetting finish);
public delegate bool PressAnywhereHandler();
public delegate void PlayMovieHandler(ArticleMovie movie);

/// <summary>
/// One line of a story as the site shows it: a text or a selector, with the BGM that plays from
/// it and the pictures shown with it.
/// </summary>
public class Line
{
    public ArticleText articleText;
    public ArticleSelector articleSelector;
    public ArticleSound articleBgm;
    public ArticleSound articleVoice;
    public List<ArticleImage> articleImages = new List<ArticleImage>();
}

/// <summary>
/// The lines from the current place up to the next selector or the end of the story. The site
/// calls CallBack_SelectChoice with the index of the chosen choice.
/// </summary>
public class NovelBlockData
{
    public List<Line> Lines = new List<Line>();
    public SelectChoiceHandler CallBack_SelectChoice;
}

/// <summary>
/// A novel block for chat and comic mode; Images[i] names the pictures of Lines[i].
/// </summary>
public class ChatBlockData : NovelBlockData
{
    public class ImageNames
    {
        public List<string> imageName = new List<string>();
    }

    public List<ImageNames> Images = new List<ImageNames>();
}
}
