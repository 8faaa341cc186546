/*
 * Holds one large feature switch parsed from a server row; a missing ID gives 0 and a missing flag
 * gives disabled.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

public class MFunctionLDto
{
    int functionLId = 0;
    bool enableFlag = false;

    public MFunctionLDto(IDictionary<string, object> data)
    {
        functionLId = data.ContainsKey("m_function_l_id") ? System.Convert.ToInt32(data["m_function_l_id"]) : functionLId;
        // Convert.ToBoolean treats any nonzero number as true, so the flag may arrive as 0/1 or as
        // a JSON boolean.
        enableFlag = data.ContainsKey("enable_flag") ? System.Convert.ToBoolean(data["enable_flag"]) : enableFlag;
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
