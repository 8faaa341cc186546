/*
 * Holds one transition entry built from a parsed JSON dictionary and exposes its fields as
 * read-only properties.
 */
using System;
using System.Collections.Generic;

public class TransitionInfoDto
{
    private int transitionType;
    private int gstoryId;
    private int titleId;
    private int charaId;
    private string explainText;
    
    /// <summary>
    /// Every key must be present or the lookup fails. Convert.ToInt32 turns a null value into 0,
    /// while a non-string explain_text makes the cast throw.
    /// </summary>
    public TransitionInfoDto(IDictionary<string, object> data)
    {
        transitionType = Convert.ToInt32(data["transition_type"]);
        gstoryId = Convert.ToInt32(data["m_gstory_id"]);
        titleId = Convert.ToInt32(data["m_title_id"]);
        charaId = Convert.ToInt32(data["m_chara_id"]);
        explainText = (string)data["explain_text"];
    }
    
    public int TransitionType{
        get { return transitionType; }
    }
    public int GstoryId{
        get { return gstoryId; }
    }
    public int TitleId{
        get { return titleId; }
    }
    public int CharaId{
        get { return charaId; }
    }
    public string ExplainText{
        get { return explainText; }
    }
}
