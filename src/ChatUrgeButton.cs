/*
 * End-of-chapter buttons: one opens the finish dialog through ScriptEngineChatController, the
 * other asks ChatController to read the next chapter.
 */
using UnityEngine;

public class ChatUrgeButton : MonoBehaviour
{
    public void Button_Finish()
    {
        ScriptEngineChatController.Singleton().FinishDialogShow();
    }

    public void Button_NextChapter()
    {
        ChatController.Singleton().ReadNextChapter();
    }
}
