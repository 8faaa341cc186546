/*
 * Holds one feature list row: an integer group id and an action string. Both are read from the
 * required keys "grid" and "data".
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class MFeatureListDto{
    private int groupId;
    private string actionData;

    public MFeatureListDto(IDictionary<string, object> data)
    {
        groupId = Convert.ToInt32(data["grid"]);
        actionData = (string)data["data"];
    }

    public int GroupId
    {
        get { return groupId; }
    }

    public string ActionData
    {
        get { return actionData; }
    }
}
