/*
 * Saves audio bytes through the shared DownloadClient and loads them back as a Unity AudioClip
 * from the local file. SetConfig must run first, because it is what assigns the client. Both
 * operations catch every exception and log it. Load then returns null.
 */
using System;
using System.IO;

using UnityEngine;

namespace ScriptEngine
{
public class AudioResource
{
    DownloadClient _Client;
    WWW _Www;

    Log _Log = Log.Singleton();

    public AudioResource() {
    }

    /// <summary>
    /// The config argument is not read. Until this runs, _Client is null, so Save and Load fail
    /// into their catch blocks.
    /// </summary>
    public void SetConfig(Config config) {
        _Client = DownloadClient.Singleton();
    }

    public void Save(string name, byte[] bytes) {
        try {
            _Client.Save(name, bytes);
        }
        catch (Exception ex) {
            _Log.Error = "AudioDownload.Save(): err=" + ex.Message + " stack=" + ex.StackTrace;
        }
    }

    public AudioClip Load(string name) {
        try {
            // Only one WWW is kept. The previous one is disposed before a new load starts.
            if (_Www != null) {
                _Www.Dispose();
            }
            var path = _Client.GetPath(name);
            if (!File.Exists(path)) {
                return null;
            }
            var head = "file://";
            var url = Uri.EscapeUriString(head + path);
            _Www = new WWW(url);
            return _Www.GetAudioClipCompressed();
        }
        catch (Exception ex) {
            _Log.Error = "AudioDownload.Load(): name=" + name + " err=" + ex.Message + " stack=" + ex.StackTrace;
            return null;
        }
    }
}

} // namespace
