using System.IO;

namespace ScriptEngine
{
/// <summary>
/// Keeps a story's downloaded files (sounds and images) in the folder the config names.
/// </summary>
public class DownloadClient
{
    static DownloadClient _Instance;

    public static DownloadClient Singleton() {
        if (_Instance == null) {
            _Instance = new DownloadClient();
        }
        return _Instance;
    }

    /// <summary>
    /// The config's audio folder, or the story folder when it names none.
    /// </summary>
    public string Root {
        get {
            Config c = Config.Instance;
            if (c == null) {
                return string.Empty;
            }
            return string.IsNullOrEmpty(c.TempAudioDir) ? c.TempDir : c.TempAudioDir;
        }
    }

    public string GetPath(string name) {
        return Path.Combine(Root ?? string.Empty, name);
    }

    public void Save(string name, byte[] bytes) {
        string path = GetPath(name);
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir)) {
            Directory.CreateDirectory(dir);
        }
        File.WriteAllBytes(path, bytes);
    }
}
}
