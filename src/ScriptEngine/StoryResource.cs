using System.Collections.Generic;
using System.IO;

namespace ScriptEngine
{
/// <summary>
/// Values the site hands to the engine that outlive a scene, by key.
/// </summary>
public class PermanentMemory
{
    static PermanentMemory _Instance;
    Dictionary<string, object> _Values = new Dictionary<string, object>();

    public static PermanentMemory Singleton() {
        if (_Instance == null) {
            _Instance = new PermanentMemory();
        }
        return _Instance;
    }

    public void Set(string key, object value) {
        _Values[key] = value;
    }

    public object Get(string key) {
        object v;
        return _Values.TryGetValue(key, out v) ? v : null;
    }
}

/// <summary>
/// The files of the story being played: the resources its file carries (saved where the engine
/// loads sounds and pictures from) and the script files kept in the story folder.
/// </summary>
public class StoryResource
{
    public static StoryResource Instance { set; get; }

    /// <summary>Set by the site: told when the next story's settings are known.</summary>
    public ConfigHandler OnCheckedNextStory;

    /// <summary>
    /// Resources of the loaded story, by name.
    /// </summary>
    protected Dictionary<string, byte[]> Resources = new Dictionary<string, byte[]>();

    public virtual void SetResources(string scriptId, Dictionary<string, Legacy.VStory.Resource> resources) {
        Resources.Clear();
        if (resources == null) {
            return;
        }
        foreach (var r in resources.Values) {
            Resources[r.Name] = r.Data;
            DownloadClient.Singleton().Save(r.Name, r.Data);
        }
    }

    /// <summary>
    /// Forgets the current story's resources; the next one to load is scriptId.
    /// </summary>
    public virtual void ClearCurrentStatus(string scriptId) {
        Resources.Clear();
    }

    /// <summary>
    /// Deletes the script files in the story folder other than the current one.
    /// </summary>
    public virtual void DeleteCaches() {
        Config c = Config.Instance;
        if (c == null || string.IsNullOrEmpty(c.TempDir) || !Directory.Exists(c.TempDir)) {
            return;
        }
        foreach (string f in Directory.GetFiles(c.TempDir, "*.bytes")) {
            if (Path.GetFileNameWithoutExtension(f) != c.GotoScenarioId) {
                File.Delete(f);
            }
        }
    }
}
}
