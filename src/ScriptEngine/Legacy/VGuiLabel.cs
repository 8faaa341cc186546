/*
 * Draws text inside a GUI rectangle, either as one label or one character at a time, and wraps
 * text for such rectangles. CheckOneByteCharacters sets the shared static flag
 * AreOneByteCharacters, and Show reads that flag to choose its drawing path, so the check has to
 * run on the text before Show. AddNewLine wraps space-separated words to an estimated width and
 * strips every non-ASCII character.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace ScriptEngine.Legacy
{
	internal class VGuiLabel
	{
		public static bool AreOneByteCharacters = false;

		/**
		 * 指定rect内で複数行テキストラベル表示
		 */
		public static void Show(Rect startRect, string str, GUIStyle style)
		{
			//処理しない
			if (string.IsNullOrEmpty(str)) return;			
			if (startRect.width == 0)  return;		

			float lineHeight = style.fontSize * 1.2f;
			float chH = style.fontSize;			
			float x = startRect.x;
			float y = startRect.y;
			// Despite its name this is characters per row: width 200 at fontSize 20 gives 10, and
			// lastLine then estimates rows from the string length alone, so 25 characters give 3.
			int lines = Math.Max(1, (int)(startRect.width / chH));
			int lastLine = str.Length / lines + 1;
			int line = 0;
			float wide = 0;
			
			if (AreOneByteCharacters)
			{
				GUI.Label(startRect, str, style);
				return;
			}
			
			if (style.alignment == TextAnchor.UpperLeft)
			{
			}
			else if (style.alignment == TextAnchor.MiddleLeft)
			{
				y +=  (startRect.height - lineHeight * lastLine) /2;
			}
			else if (style.alignment == TextAnchor.LowerLeft)
			{
				y +=  (startRect.height - lineHeight * lastLine);
			}
			
			// Each character gets its own cell, so a top-left copy of the style stops the caller's
			// alignment from shifting single glyphs inside their cells.
			GUIStyle ws = new GUIStyle(style);
			ws.alignment = TextAnchor.UpperLeft;
			for (int i = 0; i < str.Length; i++)
			{
				char ch = str[i];
				if (ch == '\r') continue; // 改行コードを無視
				if (ch == '\n')
				{
					wide = 0f;
					line += 1; // 改行コードで次の行へ
				} else
				{
					GUI.Label(new Rect(x + wide, y + lineHeight * line, chH*2, lineHeight*2), ch.ToString(), ws);
					wide += chH;
					if (wide > startRect.width)
					{
						wide = 0f;
						line += 1;
					}
				}
			}
		}


		/**
		 * 1バイト文字/2バイト文字の判定を行う
		 */
		public static bool CheckOneByteCharacters(string input)
		{
			// 引数チェック
			if (input == null || input.Length <= 2)
			{
				return AreOneByteCharacters;
			}

			// 9割以上が1バイト文字なら1バイト文字と判断する
	        Regex ptn = new Regex("[\\u0001-\\u007f]+");
			Match m = ptn.Match(input);
			// Only the first run of U+0001 to U+007F is measured: for 20 characters, a leading run
			// of 19 passes because 19 > 18.
			if ( m.Success == true && ((float)input.Length) * 0.9f < m.Value.Length  )
			{
				AreOneByteCharacters = true;
			}
			else
			{
				AreOneByteCharacters = false;
			}
			return AreOneByteCharacters;
		}
		
		/**
		 * 指定rect内に収まるように自動改行された文字列を返す
		 */
		public static string AddNewLine(Rect startRect, string input, GUIStyle style)
		{
			// Doubled estimate of characters per line, so width 200 at fontSize 20 gives 20;
			// lineCount starts at -1 so the first word's test is just its own length.
			float chCount = (startRect.width / style.fontSize) * 2;
			string[] words = input.Split(' ');
			string str = string.Empty;
			float lineCount = -1;
			foreach (string word in words)
			{
				if (chCount > lineCount + word.Length + 1)
				{
					if (str.Length == 0 || str.EndsWith("\n"))
					{
						str = word;
						lineCount = word.Length;
					} else
					{
						str = str + " " + word;
						lineCount += word.Length + 1;
					}
				} else
				{
					str += Environment.NewLine + word;
					lineCount = word.Length;
				}
			}
			
			MonoBehaviour.print(str);
			
			// 特殊記号置き換え
	        Regex ptn = new Regex(@"[^\u0000-\u007F]");
			str = ptn.Replace(str, string.Empty);
			
			return str;
		}
	}
}
