/*
 * Two button handlers: one opens the finish dialog through ScriptEngineNovelController, and the
 * other calls ReadNextChapter, which does nothing unless NovelController is in finish.
 */
using UnityEngine;
using ScriptEngine;

public class NovelUrgeButton : MonoBehaviour
{


    public void Button_Finish()
    {

        ScriptEngineNovelController.Singleton().FinishDialogShow();
    }


    public void Button_NextChapter()
    {
        NovelController.Singleton().ReadNextChapter();
    }
}
