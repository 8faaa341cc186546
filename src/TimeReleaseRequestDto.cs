/*
 * Request and response for releasing a chapter's play limit: Send posts only chapter_id, and
 * Response reads the next scenario id and the exchange result.
 */
using System;
using System.Collections.Generic;

public class TimeReleaseRequestDto {
	public Send m_Send;
	public Response m_Response;

	public TimeReleaseRequestDto() {
		m_Send = new Send();
		m_Response = new Response();
	}

	public class Send {
		public int chapter_id;

		public Send() {
		}

		public Dictionary<string, object> ToDic(){
			Dictionary<string, object> dic = new Dictionary<string, object> ();
			dic.Add("chapter_id", chapter_id);
			return dic;
		}
	}

	public class Response {

		private const string key_scenario_id = "next_scenario_id";
		private const string key_exchange_result = "exchange_result";

		public int scenario_id;
		/// <summary>
		/// Uses the status enum of TimeReleaseStoryInfoDto, so a result is lack_of_pt, can_release,
		/// relased or error.
		/// </summary>
		public TimeReleaseStoryInfoDto.Response.Status exchange_result;

		public Response() {
		}

		public void ToObj(Dictionary<string, object> responseDic) {

			if(responseDic.ContainsKey(key_scenario_id)) {
				scenario_id = Convert.ToInt32 (responseDic[key_scenario_id]);
			}

			if(responseDic.ContainsKey(key_exchange_result)) {
				// A value the enum doesn't define, such as 3, is stored as error; if the key is
				// missing, the previous result stays.
				int state = Convert.ToInt32(responseDic[key_exchange_result]);
				if (Enum.IsDefined (typeof(TimeReleaseStoryInfoDto.Response.Status), state)) {
					exchange_result = (TimeReleaseStoryInfoDto.Response.Status)Enum.ToObject (typeof(TimeReleaseStoryInfoDto.Response.Status), state);
				} else {
					exchange_result = TimeReleaseStoryInfoDto.Response.Status.error;
				}
			}
		}
	}
}
