/*
 * Plays a title's movie from local storage, downloading it first if no local copy exists.
 * LocalMoviePlay builds the local path and stores it in session data for the movie scene. If the
 * file is already present, it loads that scene at once. If not, it clears other titles' movie
 * folders and starts DownloadMovie. DownloadMovie hides the loading panel while a warning popup is
 * open, and after a successful download it opens the movie scene.
 */
using System.Collections;
using UnityEngine;
using System.IO;

public class DownloadMoviePanel : MonoBehaviour
{
    private LoadingPanel loadingPanel;

    private bool isDlError = false;

    private void Awake()
    {
        // The loading panel is expected to be a child object named Loading.
        this.loadingPanel = transform.Find("Loading").GetComponent<LoadingPanel>();
    }

    /// <summary>
    /// ムービーを再生する
    /// </summary>
    /// <param name="movieUrl">ムービーURL</param>
    /// <param name="titleId">タイトルID</param>
    public void LocalMoviePlay(string movieUrl, string titleId)
    {
        //動画データ格納ファイル
        var movieDataPath = SolteDor.VCPlugin.GetPersistentDataPath() + "/movie";
        //タイトルIDディレクトリパス
        var directoryPath = movieDataPath + "/" + titleId;

        var movieFileName = Path.GetFileName(movieUrl);
        
        // For example, ".../b.mp4" with title "5" gives persistent/movie/5/b.mp4.
        var fullPath = directoryPath + "/" + movieFileName;

        string movieUrlPath;

        movieUrlPath = fullPath;

        // The path is stored before the file check, so the movie scene reads the same path whether
        // the file is present or just downloaded.
        SessionData.Set<string>(SessionDataKey.MOVIE_URL, movieUrlPath);

        //動画データ格納フォルダが無い場合生成
        if (!Directory.Exists(movieDataPath))
        {
            Directory.CreateDirectory(movieDataPath);
        }

        //ローカルに動画ファイルあり => ムービー画面へ
        if (File.Exists(fullPath))
        {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MovieScene));
        }
        else
        {
            //ローカルに動画ファイルなし
            //指定以外のタイトルの動画ファイルが残っている場合は削除
            if (!Directory.Exists(directoryPath))
            {
                // This runs only when the title has no folder; it deletes every subfolder under
                // movie and leaves loose files.
                foreach (string dirPath in Directory.GetFileSystemEntries(movieDataPath))
                {
                    FileAttributes attr = File.GetAttributes(dirPath);
                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        Directory.Delete(dirPath, true);
                    }
                }

                Directory.CreateDirectory(directoryPath);
            }

            loadingPanel.Visible(700);

            //DL
            StartCoroutine(DownloadMovie(movieUrl, fullPath));

        }
    }

    public IEnumerator DownloadMovie(string movieUrl, string fullPath)
    {
        var process = CommonWebRequest.Download(movieUrl, fullPath, (result) =>
        {
            if (!result)
            {
                // This flag stops the scene change after the download ends.
                isDlError = true;

                //DL機能で出たポップアップを閉じる
                CommonPopupManager.ClosePopup();
            }

        }, true);
        // Each frame the download moves one step, and the loading panel is shown or hidden based
        // on whether a warning popup is open under the parent.
        while (process.MoveNext())
        {
            //警告ポップアップが出ている場合、
            var isWarnning = (transform.parent.Find("MessageSmallPopup(Clone)")) ? true : false;

            if (isWarnning)
            {
                loadingPanel.Invisibul();
            }
            else
            {
                //ローディング画像全体
                if (!loadingPanel.gameObject.activeSelf)
                {
                    loadingPanel.Visible(700);
                }
            }
            yield return null;
        }

        //DL完了
        yield return new WaitForSeconds(0.5f);

        // The movie scene opens only if no failure was reported.
        if (!isDlError)
        {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MovieScene));
        }
    }
}
