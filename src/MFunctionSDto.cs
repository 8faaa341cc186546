/*
 * Holds one small feature switch parsed from a server row, tied to its large group by FunctionLId;
 * missing keys give ID 0 and disabled.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

public class MFunctionSDto
{
    int functionSId = 0;
    int functionLId = 0;
    bool enableFlag = false;

    public MFunctionSDto(IDictionary<string, object> data)
    {
        functionSId = data.ContainsKey("m_function_s_id") ? System.Convert.ToInt32(data["m_function_s_id"]) : functionSId;
        // FunctionDao.SetFunctionSData replaces stored rows by this group ID, not by FunctionSId.
        functionLId = data.ContainsKey("m_function_l_id") ? System.Convert.ToInt32(data["m_function_l_id"]) : functionLId;
        enableFlag = data.ContainsKey("enable_flag") ? System.Convert.ToBoolean(data["enable_flag"]) : enableFlag;
    }

    /// <summary>
    /// FunctionsId所持
    /// </summary>
    public int FunctionSId
    {
        get { return functionSId; }
    }

    /// <summary>
    /// FunctionLId所持
    /// </summary>
    public int FunctionLId
    {
        get { return functionLId; }
    }

    /// <summary>
    /// 有効フラグ所持
    /// </summary>
    public bool EnableFlag
    {
        get { return enableFlag; }
    }

}
