using System;
using System.Collections.Generic;
using System.IO;
using ScriptEngine.Legacy;

namespace ScriptEngine
{
/// <summary>
/// Reads a story file (StoryFile's layout, plain or in CipherLoader's VS4C cipher) as a package of
/// named entries: first the script XML as text, then each resource, its data as Base64.
/// </summary>
public class PackageReader
{
    readonly byte[] _Bytes;
    Queue<KeyValuePair<string, string>> _Entries;

    public PackageReader(Stream stream) {
        var ms = new MemoryStream();
        stream.CopyTo(ms);
        _Bytes = ms.ToArray();
    }

    /// <summary>
    /// Opens the cipher when there is one and reads the script; a file that is no story throws.
    /// </summary>
    public void CheckHeader() {
        byte[] bytes = _Bytes;
        if (bytes.Length >= CipherLoader.HEADER.Length && System.Text.Encoding.UTF8.GetString(bytes, 0, CipherLoader.HEADER.Length) == CipherLoader.HEADER) {
            bytes = new CipherLoader().Decode(new MemoryStream(bytes));
        }
        var loader = new VStoryLoader();
        loader.SetVersion30();
        VStory story = bytes == null || bytes.Length == 0 ? null : loader.Load(bytes);
        if (story == null) {
            throw new InvalidDataException("PackageReader: not a story package");
        }
        _Entries = new Queue<KeyValuePair<string, string>>();
        _Entries.Enqueue(new KeyValuePair<string, string>("script", loader.GetXml().OuterXml));
        foreach (VStory.Resource r in story.Resources.Values) {
            _Entries.Enqueue(new KeyValuePair<string, string>(r.Name, Convert.ToBase64String(r.Data)));
        }
    }

    /// <summary>
    /// The next entry; false when none is left.
    /// </summary>
    public bool Take(out string name, out string content) {
        name = null;
        content = null;
        if (_Entries == null || _Entries.Count == 0) {
            return false;
        }
        var e = _Entries.Dequeue();
        name = e.Key;
        content = e.Value;
        return true;
    }
}
}
