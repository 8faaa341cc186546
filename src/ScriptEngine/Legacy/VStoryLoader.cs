/*
 * Reads and writes a story package made of one version byte, a big-endian length followed by a
 * binary XML payload handled by TinyBinaryXml, and then resource records that run to the end of
 * the bytes. Load(byte[]) parses that layout into a VStory through the XML tree and the Resources
 * map. Load(VStory) appends a story's fields to the XML tree, so Save can pack the tree together
 * with the current Resources. SetVersion23 or SetVersion30 must run first, because both directions
 * use the Xml instance they create. Charset decodes and encodes both the XML payload and resource
 * names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace ScriptEngine.Legacy
{
    public class VStoryLoader
    {
        /// <summary>
        /// Names for SetCharset, which passes them to Encoding.GetEncoding.
        /// </summary>
        public const string UTF8 = "utf-8";
        public const string UTF16 = "utf-16";
        public const string SJIS = "shift_jis";

        /// <summary>
        /// Used for the XML payload and for resource names when reading and writing; it stays UTF-8
        /// until SetCharset succeeds.
        /// </summary>
        private Encoding Charset = Encoding.UTF8;
        private Log _Log = Log.Singleton();

        /// <summary>
        /// Shared by loading, building and saving; it is null until a SetVersion method runs and
        /// becomes null again after Clear.
        /// </summary>
        private TinyBinaryXml Xml;
        /// <summary>
        /// Resources keyed by decoded name; Load(byte[]) replaces this map and Save writes whatever
        /// it holds.
        /// </summary>
        private Dictionary<string, VStory.Resource> Resources = new Dictionary<string, VStory.Resource>();

        public VStoryLoader()
        {
        }

        public TinyBinaryXml GetXml()
        {
            return this.Xml;
        }
        public void SetCharset(string charset)
        {
            try
            {
                // An unknown name throws here; the error is logged and the previous encoding stays
                // in use.
                this.Charset = Encoding.GetEncoding(charset);
            }
            catch (Exception e)
            {
                _Log.Error = "VStoryLoader.SetCharset(): " + e.Message;
            }
        }

        public void SetVersion23()
        {
            // A fresh instance also gets a root node; an existing one keeps its nodes and only
            // rebuilds tokens for the version.
            if (this.Xml == null)
            {
                this.Xml = new TinyBinaryXml(TinyBinaryXml.CalbezoVer.VER_23);
                this.Xml.CreateRootNode();
            }
            else
            {
                this.Xml.BuildTokens(TinyBinaryXml.CalbezoVer.VER_23);
            }
        }

        public void SetVersion30()
        {
            // Unlike SetVersion23, a fresh version 3.0 instance gets no CreateRootNode call.
            if (this.Xml == null)
            {
                this.Xml = new TinyBinaryXml(TinyBinaryXml.CalbezoVer.VER_30);
            }
            else
            {
                this.Xml.BuildTokens(TinyBinaryXml.CalbezoVer.VER_30);
            }
        }

        public void Clear()
        {
            // After this a SetVersion call is needed again before loading or building.
            if (this.Xml != null)
            {
                this.Xml.ClearNodes();
                this.Xml = null;
            }
        }

        public VStory Load(byte[] bytes)
        {
            ByteReader reader = new ByteReader(bytes);
            VStory calbezoData = null;
            // The map is reset for each load so records from an earlier package don't carry over.
            this.Resources = new Dictionary<string, VStory.Resource>();

            // Any failure, such as a truncated buffer making Array.Copy throw or no version being
            // set, is logged and leaves the result null.
            try
            {
                // メジャーバージョン
                reader.ReadByte();

                // CalbezoXMLを読みこむ
                this.RetrieveBinaryXml(reader);

                // リソースファイルを読みこむ
                while (true)
                {
                    // Records are read until the offset reaches the end of the buffer.
                    if (this.RetrieveResource(reader) == false) break;
                }

                // パース済みデータに格納
                calbezoData = this.ToCalbezoData();
            }
            catch (Exception e)
            {
                _Log.Error = "Load(): " + e.Message + e.StackTrace;
            }

            return calbezoData;
        }

        public VStory Load(string path)
        {
            // A missing file returns null without logging anything.
            if (File.Exists(path) == false)
            {
                return null;
            }

            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, (int)fs.Length);
            fs.Close();

            VStory calbezoData = this.Load(bytes);

            return calbezoData;
        }

        public bool Load(VStory story)
        {
            // Needs a SetVersion call first, since every element is created from this.Xml; the
            // game element is added to whatever the document already holds.
            XmlNode root = this.AppendChildElement(this.Xml, "game", null);
            this.AppendChildElement(root, "game_id", story.GameId.ToString());
            this.AppendChildElement(root, "app_name", story.AppName.ToString());
            this.AppendChildElement(root, "today_play_max", story.PlayMax.ToString());

            foreach (string viewName in story.ViewNames)
            {
                this.AppendChildElement(root, "view_name", viewName);
            }
            this.AppendChildElement(root, "textImage", story.TextImage);

            // Choice slots are lettered, so at most eight choices are written and later ones are
            // dropped; ToCalbezoData reads the same eight letters.
            string[] selectNames = { "a", "b", "c", "d", "e", "f", "g", "h" };

            XmlNode scenariosNode = this.AppendChildElement(root, "scenarios", null);
            foreach (VStory.Sheet sheet in story.Sheets.Values)
            {
                XmlNode scenarioNode = this.AppendChildElement(scenariosNode, "scenario", null);
                this.AppendChildElement(scenarioNode, "scenario_no", sheet.No.ToString());
                this.AppendChildElement(scenarioNode, "next_no", sheet.NextNo.ToString());
                if (sheet.Selector != null)
                {
                    this.AppendChildElement(scenarioNode, "select_begin_id", sheet.Selector.BeginNo.ToString());
                    for (int i = 0; i < sheet.Selector.Choices.Count && i < selectNames.Length; i++)
                    {
                        VStory.Choice choice = sheet.Selector.Choices[i];
                        string selectName = selectNames[i];

                        this.AppendChildElement(scenarioNode, "select_" + selectName, choice.Text);
                        this.AppendChildElement(scenarioNode, "select_" + selectName + "_point", choice.Point.ToString());
                        // select_<letter>_next_no is not written, so when read back each choice's
                        // sheet number falls back to the sheet's NextNo.
                        this.AppendChildElement(scenarioNode, "select_" + selectName + "_id", choice.NextTextNo.ToString());
                    }
                }

                XmlNode textsNode = this.AppendChildElement(scenarioNode, "texts", null);
                foreach (VStory.Text text in sheet.Texts.Values)
                {
                    XmlNode node = this.AppendChildElement(textsNode, "text", null);
                    this.AppendChildElement(node, "text_no", text.No.ToString());
                    // A null property still yields an empty element, which ParseString later reads
                    // as an empty string rather than null.
                    this.AppendChildElement(node, "text_backImg", text.BackImg);
                    this.AppendChildElement(node, "text_charImgL", text.CharImgLeft);
                    this.AppendChildElement(node, "text_charImgR", text.CharImgRight);
                    this.AppendChildElement(node, "text_accessory_1", text.AccessoryImg1);
                    this.AppendChildElement(node, "text_accessory_2", text.AccessoryImg2);
                    this.AppendChildElement(node, "text_voice", text.Voice);
                    // Flags are written only when set, and ToCalbezoData reads a missing YES
                    // element back as false.
                    if (text.IsEnd)
                    {
                        this.AppendChildElement(node, "text_end", "YES");
                    }
                    if (text.Mode != VStory.Text.ModeType.Add)
                    {
                        this.AppendChildElement(node, "text_mode", text.ToModeString());
                    }
                    if (text.Blind != VStory.Text.EffectType.None)
                    {
                        this.AppendChildElement(node, "text_blind", text.ToBlindString());
                    }
                    if (text.IsDeviceVibrating)
                    {
                        this.AppendChildElement(node, "text_device_vive", "YES");
                    }
                    if (text.IsCharacterVibrating)
                    {
                        this.AppendChildElement(node, "text_char_vive", "YES");
                    }
                    if (text.IsTextVibrating)
                    {
                        this.AppendChildElement(node, "text_str_vive", "YES");
                    }
                    if (text.Scroll != VStory.Text.EffectType.None)
                    {
                        this.AppendChildElement(node, "text_scroll", text.ToScrollString());
                    }
                    if (text.IsFlash)
                    {
                        this.AppendChildElement(node, "text_flash", "YES");
                    }
                    if (text.FontSize != VStory.Text.FontType.Normal)
                    {
                        this.AppendChildElement(node, "text_size", text.ToFontSizeString());
                    }
                    // Lines are joined with [NEXT] plus a trailing [NEXT], so ["Hi","Bye"] becomes
                    // "Hi[NEXT]Bye[NEXT]" and the split with RemoveEmptyEntries in ToCalbezoData
                    // gives the two lines back.
                    this.AppendChildElement(node, "text_text", string.Join("[NEXT]", text.Lines) + "[NEXT]");
                }
            }

            return false;
        }

        private XmlNode AppendChildElement(XmlNode parent, string name, string value)
        {
            // Elements are created from this.Xml even when the parent is another node, so all
            // nodes share one document; a null value leaves the element without text.
            XmlNode child = this.Xml.CreateElement(name);
            parent.AppendChild(child);

            if (value != null)
            {
                child.InnerText = value;
            }

            return child;
        }

        public bool Save(string path)
        {
            try
            {
                // Missing directories are created; a bare file name has an empty directory part
                // and skips this.
                string dir = Path.GetDirectoryName(path);
                if (string.IsNullOrEmpty(dir) == false)
                {
                    Directory.CreateDirectory(dir);
                }

                // The layout mirrors Load(byte[]) with version byte 1, then the XML block, then
                // each resource record; FileMode.Create overwrites an existing file.
                ByteWriter writer = new ByteWriter(this.Charset, new BinaryWriter(File.Open(path, FileMode.Create)));

                // メジャーバージョン
                writer.WriteByte(1);

                // 変換済みテキストデータ
                this.PackBinaryXml(writer);

                // リソース
                this.PackResources(writer);

                writer.Close();
            }
            catch (Exception e)
            {
                // Errors are logged and reported as false instead of being thrown.
                _Log.Error = "Save(): " + e.Message + "\n" + e.StackTrace;
                return false;
            }

            return true;
        }

        public void SaveXml(string path)
        {
            // Before any SetVersion call there is no tree, so nothing is written.
            if (this.Xml == null)
            {
                return;
            }

            this.Xml.Save(path);
        }

        private XmlDocument RetrieveBinaryXml(ByteReader reader)
        {
            // Reading depends on a chosen version; this exception ends Load(byte[]), which logs it
            // and returns null.
            if (this.Xml == null)
            {
                throw new Exception("Not SET Calbezo XML Version");
            }

            // The length is four big-endian bytes and counts only the payload that follows.
            int size = reader.ReadInt();
            byte[] bytes = reader.Read(size);
            this.Xml.LoadBinaryXml(this.Charset, bytes);

            return this.Xml;
        }

        private bool RetrieveResource(ByteReader reader)
        {
            if (reader.IsEnd())
            {
                return false;
            }

            // Each record is a 4-byte big-endian data length, a 10-byte name and then the data;
            // the length leaves out the name field.
            int size = reader.ReadInt();
            byte[] bName = reader.Read(10);
            byte[] bytes = reader.Read(size);

            VStory.Resource r = new VStory.Resource();
            // The name field is zero-padded, so trailing NULs are trimmed: "bg01.png" takes 8
            // bytes plus 2 NULs and gives Ext "png".
            r.Name = this.Charset.GetString(bName).TrimEnd(new char[] { '\0' });
            r.Data = bytes;
            r.Ext = Path.GetExtension(r.Name).TrimStart(new char[] { '.' });

            // When names repeat, the first record is kept and later ones are skipped.
            if (this.Resources.ContainsKey(r.Name) == false)
            {
                this.Resources.Add(r.Name, r);
            }

            return true;
        }

        private VStory ToCalbezoData()
        {
            VStory data = new VStory();

            // リソース
            data.Resources = this.Resources;

            // ゲーム情報
            data.GameId = this.ParseInt(this.Xml, "/game/game_id");
            // When an element is missing, the numeric fields fall back to 0 and GameName to null.
            data.GameName = this.ParseString(this.Xml, "/game/game_name");
            data.AppName = this.ParseInt(this.Xml, "/game/app_name");
            data.PlayMax = this.ParseInt(this.Xml, "/game/today_play_max");
            // Every view_name element is collected, in document order.
            data.ViewNames = this.ParseStrings(this.Xml, "/game/view_name");

            // シートデータ取得
            XmlNodeList xmlSheets = this.Xml.SelectNodes("//scenario");
            // The //scenario path matches scenario elements at any depth, not only under
            // /game/scenarios.
            foreach (XmlNode xmlSheet in xmlSheets)
            {
                // シート情報
                VStory.Sheet sheet = new VStory.Sheet();
                sheet.No = this.ParseInt(xmlSheet, "scenario_no");
                sheet.NextNo = this.ParseInt(xmlSheet, "next_no");

                // テキスト情報
                XmlNodeList xmlTexts = xmlSheet.SelectNodes("texts/text");
                foreach (XmlNode xmlText in xmlTexts)
                {
                    VStory.Text text = new VStory.Text();
                    text.No = this.ParseInt(xmlText, "text_no");
                    text.BackImg = this.ParseString(xmlText, "text_backImg");
                    text.CharImgLeft = this.ParseString(xmlText, "text_charImgL");
                    text.CharImgRight = this.ParseString(xmlText, "text_charImgR");
                    text.AccessoryImg1 = this.ParseString(xmlText, "text_accessory_1");
                    text.AccessoryImg2 = this.ParseString(xmlText, "text_accessory_2");
                    text.Voice = this.ParseString(xmlText, "text_voice");
                    string lines = this.ParseString(xmlText, "text_text");
                    // Newlines inside text_text are dropped, so only [NEXT] separates lines, and
                    // the split discards empty pieces.
                    lines = lines.Replace("\n", string.Empty);
                    text.Lines = lines.Split(new string[] { "[NEXT]" }, StringSplitOptions.RemoveEmptyEntries);
                    // Flags are true only for the exact text YES; anything else, including a
                    // missing element, gives false.
                    text.IsEnd = "YES" == this.ParseString(xmlText, "text_end");
                    text.ParseMode(this.ParseString(xmlText, "text_mode"));
                    text.ParseBlind(this.ParseString(xmlText, "text_blind"));
                    text.IsDeviceVibrating = "YES" == this.ParseString(xmlText, "text_device_vive");
                    text.IsCharacterVibrating = "YES" == this.ParseString(xmlText, "text_char_vive");
                    text.IsTextVibrating = "YES" == this.ParseString(xmlText, "text_str_vive");
                    text.ParseScroll(this.ParseString(xmlText, "text_scroll"));
                    text.IsFlash = "YES" == this.ParseString(xmlText, "text_flash");

                    text.ParseFontSize(this.ParseString(xmlText, "text_size"));
                    // Texts are keyed by text_no, which is 0 when the element is missing or not an
                    // integer.
                    sheet.Texts.Add(text.No, text);
                }

                // 選択肢
                VStory.Selector selector = new VStory.Selector();
                // Letters are checked from a to h, and a slot counts only if its
                // select_<letter>_id parses to a nonzero value.
                foreach (string selectName in new string[] { "a", "b", "c", "d", "e", "f", "g", "h" })
                {
                    VStory.Choice choice = new VStory.Choice();
                    choice.NextTextNo = this.ParseInt(xmlSheet, "select_" + selectName + "_id");
                    if (choice.NextTextNo == 0)
                    {
                        continue;
                    }
                    // A choice with no next sheet number of its own continues to the sheet's
                    // NextNo.
                    choice.NextSheetNo = this.ParseInt(xmlSheet, "select_" + selectName + "_next_no");
                    if (choice.NextSheetNo == 0)
                    {
                        choice.NextSheetNo = sheet.NextNo;
                    }
                    choice.Text = this.ParseString(xmlSheet, "select_" + selectName);
                    choice.Point = this.ParseInt(xmlSheet, "select_" + selectName + "_point");
                    selector.Choices.Add(choice);
                }

                selector.BeginNo = this.ParseInt(xmlSheet, "select_begin_id");
                // Selector stays null on sheets with no valid choice, which matches the null test
                // in Load(VStory).
                if (selector.Choices.Count > 0)
                {
                    sheet.Selector = selector;
                }

                data.Sheets.Add(sheet.No, sheet);
            }

            return data;
        }

        private int ParseInt(XmlNode node, string xpath)
        {
            try
            {
                // Only the first match counts; no match, a non-integer value or an invalid path
                // all give 0.
                XmlNodeList nodes = node.SelectNodes(xpath);
                if (nodes.Count == 0)
                {
                    return 0;
                }
                return int.Parse(nodes[0].InnerText);
            }
            catch
            {
                return 0;
            }
        }

        private string ParseString(XmlNode node, string xpath)
        {
            try
            {
                // A missing element or a failing lookup gives null, while an element with no text
                // gives an empty string.
                XmlNodeList nodes = node.SelectNodes(xpath);
                if (nodes.Count == 0)
                {
                    return null;
                }
                return nodes[0].InnerText;
            }
            catch
            {
                return null;
            }
        }

        private List<string> ParseStrings(XmlNode node, string xpath)
        {
            List<string> ret = new List<string>();
            try
            {
                // All matches are returned in order; a failing lookup returns whatever was
                // collected up to that point.
                XmlNodeList nodes = node.SelectNodes(xpath);
                foreach (XmlNode oneNode in nodes)
                {
                    ret.Add(oneNode.InnerText);
                }
                return ret;
            }
            catch
            {
                return ret;
            }
        }

        /*
            ------------------------
            格納処理
            ------------------------
        */

        private bool PackBinaryXml(ByteWriter writer)
        {
            // With no tree nothing is written, not even the length, so the file goes straight from
            // the version byte to the resources.
            if (this.Xml == null)
            {
                return false;
            }

            // The payload is encoded first so its length can be written ahead of it.
            byte[] bytes = this.Xml.WriteBinaryXml(this.Charset).ToArray();
            writer.WriteInt(bytes.Length);
            writer.WriteBytes(bytes);
            return true;
        }

        private bool PackResources(ByteWriter writer)
        {
            // Records are written in the dictionary's enumeration order, each as length, 10-byte
            // name and data, the order RetrieveResource reads.
            foreach (VStory.Resource r in this.Resources.Values)
            {
                writer.WriteInt(r.Data.Length);
                writer.WriteString(r.Name, 10);
                writer.WriteBytes(r.Data);
            }
            return true;
        }

        /*
            ------------------------
            Util
            ------------------------
        */

        private class ByteReader
        {
            public byte[] Bytes;
            /// <summary>
            /// Read position, moved forward by each read; a read past the end throws from the array
            /// access or Array.Copy, and Load(byte[]) catches it.
            /// </summary>
            public long Offset;
            public ByteReader(byte[] bytes)
            {
                this.Bytes = bytes;
            }

            public long Length
            {
                get
                {
                    // A null buffer counts as empty, so IsEnd is true at once.
                    if (this.Bytes == null)
                    {
                        return 0;
                    }
                    return this.Bytes.Length;
                }
            }

            public bool IsEnd()
            {
                return Offset >= this.Length;
            }

            public byte ReadByte()
            {
                return this.Bytes[this.Offset++];
            }

            public int ReadInt()
            {
                byte[] bytes = new byte[4];
                Array.Copy(this.Bytes, this.Offset, bytes, 0, 4);
                this.Offset += 4;

                // Reversing before BitConverter makes the value big-endian on little-endian hosts,
                // so 00 00 01 02 reads as 258.
                Array.Reverse(bytes);

                return BitConverter.ToInt32(bytes, 0);
            }

            public byte[] Read(int size)
            {
                byte[] bytes = new byte[size];
                Array.Copy(this.Bytes, this.Offset, bytes, 0, size);
                this.Offset += size;
                return bytes;
            }
        }

        public class ByteWriter
        {
            private BinaryWriter _Writer;
            private Encoding _Charset;

            public ByteWriter(Encoding charset, BinaryWriter writer)
            {
                _Charset = charset;
                _Writer = writer;
            }

            public void Close()
            {
                // Because the field is cleared, a second call does nothing.
                if (_Writer != null)
                {
                    _Writer.Close();
                }
                _Writer = null;
            }

            public void WriteByte(byte b)
            {
                _Writer.Write(b);
            }

            public void WriteInt(int value)
            {
                byte[] bytes = BitConverter.GetBytes(value);
                // The reversal mirrors ReadInt, so the value is stored big-endian on little-endian
                // hosts.
                Array.Reverse(bytes);
                _Writer.Write(bytes);
            }

            public void WriteString(string value, int size)
            {
                // Fixed-width field: a longer encoding is cut at size bytes and a shorter one is
                // padded with zeros, so an 8-byte name gets two zero bytes.
                byte[] bytes = new byte[size];
                byte[] src = _Charset.GetBytes(value);
                Array.Copy(src, bytes, bytes.Length > src.Length ? src.Length : bytes.Length);
                _Writer.Write(bytes);
            }

            public void WriteBytes(byte[] bytes)
            {
                _Writer.Write(bytes);
            }
        }
    }
}
