namespace SearchTop
{
	internal enum APISTAT {
        /// <summary>
        /// Stages run in order from 0, starting with none, through drag, API and display.
        /// </summary>
        none = 0,
        dragStart,
        apiStart,
        apiComplete,
        displayStart,
        displaying,
        displayFinish
    }

}
