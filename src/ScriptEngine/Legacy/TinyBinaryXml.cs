/*
 * Converts between this XmlDocument's element tree and a byte stream in which each known tag name
 * is one byte, 0x01 closes an element and 0x03 starts zero-terminated text. The constructor calls
 * BuildTokens, so the byte-to-name tables for the chosen version exist before any load or write.
 * LoadBinaryXml walks the bytes and keeps the open element path in _NodeStack. WriteBinaryXml
 * recurses from FirstChild through WriteBytes, with Name2Byte doing the reverse lookup. _NodeStack
 * persists across calls, so ClearNodes should come before loading again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ScriptEngine.Legacy
{
	public class TinyBinaryXml : XmlDocument
	{
		public enum CalbezoVer
		{
			VER_23,		// CALBEZO 2.3
			VER_30,		// CALBEZO 3.0
		};
		/// <summary>
		/// グローバルトークン。
		/// </summary>
		private enum GlobalToken
		{
			SWITCH_PAGE = 0x00,
			END = 0x01,					// EndTag
			ENTITY = 0x02,
			STR_I = 0x03,				// TEXT
		};

		/// <summary>
		/// Position i encodes as byte 0x45 + i, so "game" is 0x45; reordering entries changes every
		/// later byte.
		/// </summary>
		public readonly string[] LOCAL_TOKENS_30 =
		{
			"game",
			"game_id",
			"game_name",
			"app_name",
			"today_play_max",
			"game_type",
			"view_name",
			"textImage",

			"resources",
			"image",
			"sound",

			"scenarios",
			"scenario",
			"scenario_no",
			"next_no",
			"select_a",
			"select_b",
			"select_c",
			"select_d",
			"select_e",
			"select_f",
			"select_g",
			"select_h",
			"select_a_point",
			"select_b_point",
			"select_c_point",
			"select_d_point",
			"select_e_point",
			"select_f_point",
			"select_g_point",
			"select_h_point",
			"select_a_id",
			"select_b_id",
			"select_c_id",
			"select_d_id",
			"select_e_id",
			"select_f_id",
			"select_g_id",
			"select_h_id",
			"select_a_next_no",
			"select_b_next_no",
			"select_c_next_no",
			"select_d_next_no",
			"select_e_next_no",
			"select_f_next_no",
			"select_g_next_no",
			"select_h_next_no",
			"select_begin_id",
			"texts",
			"text",
			"text_no",
			"text_end",
			"text_mode",
			"text_backImg",
			"text_accessory_1",
			"text_charImgL",
			"text_charImgR",
			"text_accessory_2",
			"text_voice",
			"text_blind",
			"text_size",
			"text_char_vive",
			"text_str_vive",
			"text_device_vive",
			"text_scroll",
			"text_flash",
			"text_text",
		};

		/// <summary>
		/// Same mapping as the 3.0 table but with fewer select entries, so one name can get
		/// different bytes: "select_a_id" is index 27 here (0x60) but index 31 in 3.0 (0x64).
		/// </summary>
		public readonly string[] LOCAL_TOKENS_23 =
		{
			"game",
			"game_id",
			"game_name",
			"app_name",
			"today_play_max",
			"game_type",
			"view_name",
			"textImage",

			"resources",
			"image",
			"sound",

			"scenarios",
			"scenario",
			"scenario_no",
			"next_no",
			"select_a",
			"select_b",
			"select_c",
			"select_d",
			"select_e",
			"select_f",
			"select_a_point",
			"select_b_point",
			"select_c_point",
			"select_d_point",
			"select_e_point",
			"select_f_point",
			"select_a_id",
			"select_b_id",
			"select_c_id",
			"select_d_id",
			"select_e_id",
			"select_f_id",
			"select_a_next_no",
			"select_b_next_no",
			"select_c_next_no",
			"select_d_next_no",
			"select_e_next_no",
			"select_f_next_no",
			"select_begin_id",
			"texts",
			"text",
			"text_no",
			"text_end",
			"text_mode",
			"text_backImg",
			"text_charImgR",
			"text_charImgL",
			"text_charImgRB",
			"text_charImgLB",
			"text_voice",
			"text_blind",
			"text_size",
			"text_char_vive",
			"text_str_vive",
			"text_device_vive",
			"text_scroll",
			"text_flash",
			"text_text",
		};

		/* トークン表。 */
		private Dictionary<byte, string> _GlobalTokens = new Dictionary<byte, string>();
		private Dictionary<byte, string> _LocalTokens = new Dictionary<byte, string>();
		/// <summary>
		/// The top element receives new children and text; an empty stack means the next element
		/// becomes the document root.
		/// </summary>
		private Stack<XmlElement> _NodeStack = new Stack<XmlElement>();
		private Encoding Charset = Encoding.UTF8;

		public TinyBinaryXml(CalbezoVer v)
		{
			this.BuildTokens(v);
		}

		public void ClearNodes()
		{
			// RemoveAll does not touch the stack, so it is cleared here; otherwise new elements
			// would attach to detached nodes.
			this.RemoveAll();
			this._NodeStack.Clear();
		}

		public void BuildTokens(CalbezoVer v)
		{
			// Dictionary.Add throws on duplicate keys, so the tables must be emptied before being
			// rebuilt.
			this._GlobalTokens.Clear();
			this._LocalTokens.Clear();

			string[] global_names = System.Enum.GetNames(typeof(GlobalToken));

			for (int i = 0; i < global_names.Length; ++i)
			{
				this._GlobalTokens.Add((byte)(GlobalToken)System.Enum.Parse(typeof(GlobalToken), global_names[i]), global_names[i]);
			}

			if (v == CalbezoVer.VER_30)
			{
				for (int i = 0; i < this.LOCAL_TOKENS_30.Length; ++i)
				{
					// Local bytes start at 0x45, above the global tokens 0x00–0x03, so the two
					// ranges never overlap.
					this._LocalTokens.Add((byte)(0x45 + i), this.LOCAL_TOKENS_30[i]);
				}
			}
			else if(v == CalbezoVer.VER_23)
			{
				for (int i = 0; i < this.LOCAL_TOKENS_23.Length; ++i)
				{
					this._LocalTokens.Add((byte)(0x45 + i), this.LOCAL_TOKENS_23[i]);
				}
			}
		}

		/// <summary>
		/// Returns false only for null or under 4 bytes; unknown bytes are skipped, so any longer
		/// input returns true.
		/// </summary>
		public bool LoadBinaryXml(Encoding charset, byte[] data)
		{
			// ヘッダに満たない長さのデータをはじく。
			if (data == null || data.Length < 4)
			{
				return false;
			}

			this.Charset = charset;

			// ヘッダ長。
			int header_size = (int)data[3];

			// 0xffの次から始まる。
			for (int i = 4 + header_size + 1; i < data.Length; ++i)
			{
				byte b = data[i];

				// _GlobalTokensにあるトークンなら、処理する。
				if (this._GlobalTokens.ContainsKey(b))
				{
					GlobalToken token = (GlobalToken)b;

					// STR_I /0x00 終端/
					if (token == GlobalToken.STR_I)
					{
						// Step past the 0x03. The loop collects bytes up to the 0x00, and the for
						// loop's ++i then skips that terminator.
						i++;

						List<byte> text_bytes = new List<byte>();
						while (i < data.Length && data[i] != 0x00)
						{
							text_bytes.Add(data[i++]);

							if (i >= data.Length)
							{
								break;
							}
						}

						// InnerTextのプロパティを直接設定できる。
						if (this._NodeStack.Count > 0 && this._NodeStack.Peek() != null)
						{
							// Setting InnerText replaces any children of the top element with one
							// text node. Text with no open element is dropped.
							this._NodeStack.Peek().InnerText = this.Charset.GetString(text_bytes.ToArray());
						}
					}

					// END
					if (token == GlobalToken.END)
					{
						if (this._NodeStack.Count > 0)
						{
							// An END with nothing open is ignored. SWITCH_PAGE and ENTITY are
							// recognised but do nothing.
							this._NodeStack.Pop();
						}
					}
				}

				// _LocalTokensにあるトークンなら、処理する。
				else if (this._LocalTokens.ContainsKey(b))
				{
					// トークンからタグ名の逆引き。
					string tag = this._LocalTokens[b];

					// 子として追加する。
					XmlElement node = this.CreateElement(tag);

					// Doc
					if (this._NodeStack.Count == 0)
					{
						// XmlDocument accepts only one document element, so a second top-level
						// element would be rejected.
						this.AppendChild(node);
						this._NodeStack.Push(node);
					}
					// Other
					else
					{
						this._NodeStack.Peek().AppendChild(node);
						this._NodeStack.Push(node);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// ノードの手動操作ならこれでルートノードを作る。
		/// </summary>
		public void CreateRootNode()
		{
			// Does nothing while any element is open, which avoids adding a second root.
			if (this._NodeStack.Count != 0)
			{
				return;
			}

			XmlElement node = this.CreateElement("game");
			this.AppendChild(node);
			this._NodeStack.Push(node);
		}

		/// <summary>
		/// 現在の全ノードをバイナリXMLに書き出す。
		/// </summary>
		public List<byte> WriteBinaryXml(Encoding charset)
		{
			this.Charset = charset;

			List<byte> bytes = new List<byte>();

			// ヘッダ。
			bytes.AddRange(new byte[] { 0x03, 0x01, 0x11, 0x00, 0xff });

			this.WriteBytes(this.FirstChild, bytes);

			return bytes;
		}

		private bool WriteBytes(System.Xml.XmlNode node, List<byte> bytes)
		{
			// タグ名ではなくてテキストを格納する場合。
			if (node is System.Xml.XmlText)
			{
				bytes.Add(0x03);

				byte[] text = Charset.GetBytes(node.InnerText);

				if (text.Length > 0)
				{
					bytes.AddRange(text);
				}

				bytes.Add(0x00);
			}

			// タグ名の検索。
			else
			{
				// ローカルの物だけ拾う。
				byte name = this.Name2Byte(node.Name);

				// Unknown names return 0x00, and the node and its subtree are left out. This is
				// safe as a marker because local bytes start at 0x45. Recursive callers ignore the
				// false result.
				if (name == 0x00)
				{
					return false;
				}

				// Only elements with at least one child are written; an element with none produces
				// no bytes.
				if (node.ChildNodes.Count > 0)
				{
					bytes.Add(name);

					foreach (System.Xml.XmlNode n in node.ChildNodes)
					{
						this.WriteBytes(n, bytes);
					}

					// 0x01 matches the END that makes the loader pop this element.
					bytes.Add(0x01);
				}
			}
			return true;
		}

		private byte Name2Byte(string name)
		{
			foreach (KeyValuePair<byte, string> l in this._LocalTokens)
			{
				if (l.Value == name)
				{
					return l.Key;
				}
			}
			return 0x00;
		}
	}
}
