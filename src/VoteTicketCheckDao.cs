/*
 * Fetches vote-ticket information from an API path chosen by the caller and keeps it in static
 * fields: the exchange ratio, the total ticket count, an image file name and a TicketCheckDto
 * built from the same response. A private flag marks when a fetch has finished. TicketCheckData
 * logs an error if it is read before then, but still returns the stored value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteTicketCheckDao
{
    //チケット交換レートのゲーム内定数
    private static int ticketExchangeRatio;
    //チケット合計枚数
    private static int ticketTotalCount;
    //画像ファイル名
    private static string imageFileName;
    //チケット確認情報
    private static TicketCheckDto ticketCheckData;
    /// <summary>
    /// チケット確認情報取得
    /// </summary>
    public static TicketCheckDto TicketCheckData
    {
        get
        {
            // Only logs. Before the first completed Using, this returns null.
            init();
            return ticketCheckData;
        }
    }

    /// <summary>
    /// Does not stop the access or wait for anything; its only effect is the error log.
    /// </summary>
    private static void init()
    {
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }
    }

    /// <summary>
    /// ゲーム内定数
    /// </summary>
    public static int TicketExchangeRatio
    {
        get { return ticketExchangeRatio; }
    }

    /// <summary>
    /// チケット合計枚数取得
    /// </summary>
    public static int TotalTicketCount
    {
        get { return ticketTotalCount; }
        // The setter lets callers change the total locally. The next response that contains
        // total_ticket overwrites it.
        set { ticketTotalCount = value; }
    }

    /// <summary>
    /// 画像ファイルURL取得
    /// </summary>
    public static string ImageFileName
    {
        get
        {
            if (string.IsNullOrEmpty(imageFileName))
            {
                return null;
            }
            return MasterDao.SetPathUrl(imageFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }

    /// <summary>
    /// 1票情報取得
    /// </summary>
    /// <param name="url">APIのパス</param>
    /// <param name="sendDic">send用データ</param>
    /// <returns></returns>
    public static IEnumerator Using(string url, Dictionary<string, object> sendDic)
    {
        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api(url, sendDic, response => {responseData = response; }, true, null);
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty body keeps all earlier values and leaves the flag unchanged.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        IDictionary<string, object> responseDataDic =
            SolteDor.MiniJson.Deserialize(responseData) as IDictionary<string, object>;
        if (responseDataDic != null)
        {
            // Each key is applied only when it is present and not null, so missing keys keep the
            // values from an earlier call.
            if (responseDataDic.ContainsKey("exchange_ratio") && responseDataDic["exchange_ratio"] != null)
            {
                ticketExchangeRatio = Convert.ToInt32(responseDataDic["exchange_ratio"]);
            }

            if (responseDataDic.ContainsKey("total_ticket") && responseDataDic["total_ticket"] != null)
            {
                ticketTotalCount = Convert.ToInt32(responseDataDic["total_ticket"]);
            }

            if (responseDataDic.ContainsKey("image_file_name") && responseDataDic["image_file_name"] != null)
            {
                imageFileName = (string)responseDataDic["image_file_name"];
            }
        }
        // The DTO reads name, heart and free_heart from the same top-level object. The flag is set
        // only after that constructor succeeds.
        ticketCheckData = new TicketCheckDto(responseDataDic);
        isDone = true;
    }

    /// <summary>
    /// Nothing in this class sets the flag back to false, so after one successful fetch it stays
    /// true.
    /// </summary>
    private static bool isDone = false;

    /// <summary>
    /// チケット確認情報
    /// </summary>
    public class TicketCheckDto
    {
        //投票権生成施設名取得
        private string name;
        //ハート数
        private int heart;
        //無料ハート数
        private int freeHeart;

        /// <summary>
        /// All three keys are required, and with a standard Dictionary a missing one throws
        /// KeyNotFoundException. A null heart value converts to 0.
        /// </summary>
        public TicketCheckDto(IDictionary<string, object> data) {
            //投票権生成施設名取得
            name = (string)data["name"];
            //ハート数
            heart = Convert.ToInt32(data["heart"]);
            //無料ハート数
            freeHeart = Convert.ToInt32(data["free_heart"]);
        }

        /// <summary>
        /// 投票権生成施設名取得
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// ハート数取得
        /// </summary>
        public int Heart
        {
            get { return heart; }
        }

        /// <summary>
        /// 無料ハート数取得
        /// </summary>
        public int FreeHeart
        {
            get { return freeHeart; }
        }
    }
}
