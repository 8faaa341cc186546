/*
 * Holds the request and the response for one paid story choice. Send turns its fields into the
 * key/value map posted to the server, and Response copies known keys from the parsed JSON reply
 * back into typed fields.
 */
using System;
using System.Collections.Generic;

public class StorySelectPayDto {

	public Send m_Send;
	public Response m_Response;

	public StorySelectPayDto() {
        m_Send = new Send();
		m_Response = new Response();
	}

    public class Send {

        public int gstory_id;
        public string scenario_id;
        public int sheet_id;
        public int choiced;
        public int coupon_id;

        public Send() {
        }

        /// <summary>
        /// The posted keys differ from the field names: choiced is posted as choice_answer and
        /// coupon_id as coupon_m_get_item_id.
        /// </summary>
        public Dictionary<string, object> ToDic(){
			Dictionary<string, object> dic = new Dictionary<string, object> ();
			dic.Add("gstory_id", gstory_id);
			dic.Add("scenario_id", scenario_id);
			dic.Add("sheet_id", sheet_id);
			dic.Add("choice_answer", choiced);
			dic.Add("coupon_m_get_item_id", coupon_id);
			// tutorial_id is added only while the user's tutorial display flag for SelectPay is
			// set; otherwise the key is absent from the request.
			bool showTuto = UserDao.GetDtoTutoriaDisplay(TutorialType.SelectPay);
			if (showTuto) {
				dic.Add ("tutorial_id", 13);
			}
			return dic;
		}

	}

	public class Response {

		private const string key_pay_result = "exchange_result";
		private const string key_pay_score = "score";
		private const string key_exchange_heart = "exchange_heart";
		private const string key_limited_item_heart = "beginner_set_heart_status_flag";

        /// <summary>
        /// 購入結果
        /// </summary>
		public Status pay_result;
        /// <summary>
        /// 保持スコア
        /// </summary>
		public int score;
        /// <summary>
        /// 交換したハート
        /// </summary>
        public int exchangeHeart;
        /// <summary>
        /// 期間限定ハートを使用したかどうか
        /// </summary>
        public bool beginnerSetHeartStatusFlag;

		public Response() {
		}

		/// <summary>
		/// Each field changes only when its key is present, so a missing key keeps the value from
		/// an earlier call on the same instance.
		/// </summary>
		public void ToObj(Dictionary<string, object> Dic) {

			if(Dic.ContainsKey(key_pay_result)) {

				int state = Convert.ToInt32(Dic[key_pay_result]);
				// A code outside the enum becomes Error: a result of 5 maps to Error, while 0 and
				// 1 map to LackOfPoint and Success.
				if (Enum.IsDefined (typeof(Status), state)) {
					pay_result = (Status)Enum.ToObject (typeof(Status), state);
				} else {
                    pay_result = Status.Error;
				}
			}

			if (Dic.ContainsKey(key_pay_score)) {
                score = Convert.ToInt32(Dic[key_pay_score]);
			}
            if (Dic.ContainsKey(key_exchange_heart)) {
                exchangeHeart = Convert.ToInt32(Dic[key_exchange_heart]);
            }
            if (Dic.ContainsKey(key_limited_item_heart)) {
                // This is a direct cast, so the value must already be a boxed bool in the parsed
                // map.
                beginnerSetHeartStatusFlag = (bool)Dic[key_limited_item_heart];
            }
		}

        /// <summary>
        /// 購入結果
        /// </summary>
        public enum Status {
			LackOfPoint = 0, // Scoreが足りない
			Success = 1, // 成功
			Error = 9
		}
	}
}
