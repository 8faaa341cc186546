/*
 * Request and response for reading a chapter's play-limit release info. Send posts the chapter id.
 * Response copies whichever known keys the parsed reply holds into typed fields, and it maps the
 * check result onto Status, which TimeReleaseRequestDto also uses for its exchange result.
 */
using System;
using System.Collections.Generic;

public class TimeReleaseStoryInfoDto {

	public Send m_Send;
	public Response m_Response;

	public TimeReleaseStoryInfoDto() {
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

		private const string key_check_result = "check_result";
		private const string key_chapter_name = "chapter_name";
		private const string key_exchange_point = "exchange_point";
		private const string key_release_time = "release_time";
		private const string key_next_chapter_id = "next_chapter_id";
		private const string key_next_scenario_id = "next_scenario_id";
		private const string key_m_gstory_id = "m_gstory_id";

		/// <summary>
		/// チェック結果
		/// </summary>
		public Status check_result;
		/// <summary>
		/// チャプター名
		/// </summary>
		public string chapter_name;
		/// <summary>
		/// 必要ポイント
		/// </summary>
		public int exchange_point;
		/// <summary>
		/// 解放時刻
		/// </summary>
		public string release_time;
		/// <summary>
		/// 次回のチャプターID
		/// </summary>
		public int next_chapter_id;
		/// <summary>
		/// 次回のシナリオID
		/// </summary>
		public int next_scenario_id;
		/// <summary>
		/// 次回の長編ID
		/// </summary>
		public int m_gstory_id;

		public Response() {
		}

		/// <summary>
		/// A field is updated only when its key is present, so a reply lacking, for example,
		/// release_time keeps the value from an earlier call on this instance.
		/// </summary>
		public void ToObj(Dictionary<string, object> Dic) {

			if(Dic.ContainsKey(key_check_result)) {
				int state = Convert.ToInt32(Dic[key_check_result]);
				// Any code other than 0, 1, 2 or 9 is stored as error; a check result of 2 becomes
				// relased.
				if (Enum.IsDefined (typeof(Status), state)) {
					check_result = (Status)Enum.ToObject (typeof(Status), state);
				} else {
					check_result = Status.error;
				}
			}

			if (Dic.ContainsKey (key_chapter_name)) {
				// Convert.ToString turns a null value into an empty string, so a null chapter name
				// reads as "".
				chapter_name = Convert.ToString(Dic[key_chapter_name]);
			}

			if (Dic.ContainsKey (key_exchange_point)) {
				exchange_point = Convert.ToInt32 (Dic [key_exchange_point]);
			}

			if (Dic.ContainsKey (key_release_time)) {
				release_time = Convert.ToString (Dic [key_release_time]);
			}

			if (Dic.ContainsKey (key_next_chapter_id)) {
				next_chapter_id = Convert.ToInt32 (Dic [key_next_chapter_id]);
			}

			if (Dic.ContainsKey (key_next_scenario_id)) {
				next_scenario_id = Convert.ToInt32(Dic[key_next_scenario_id]);
			}

			if (Dic.ContainsKey (key_m_gstory_id)) {
				m_gstory_id = Convert.ToInt32 (Dic [key_m_gstory_id]);
			}

		}

		public enum Status {
			lack_of_pt = 0, // Scoreが足りない
			can_release = 1, // 成功
			relased = 2,	// もう解放済みでした
			error = 9
		}
	}
}
