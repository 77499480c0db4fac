// Stand-in for the Unity engine: AssetBundle and Caching. A bundle is a folder (or, when downloaded over HTTP, a zip of
// that folder); LoadAsset("Assets/SettingsBundles/quests.xml") reads that path under the bundle's root, and
// LoadAsset("name") finds a file of that name (with or without extension) anywhere in it. Downloaded bundles are kept
// in Application.persistentDataPath/UnityCache by URL and version.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, Func<byte[]>> m_files = new Dictionary<string, Func<byte[]>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<Object>> m_loaded = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

        internal static AssetBundle FromFolder(string folder)
        {
            var b = new AssetBundle { m_name = Path.GetFileName(folder.TrimEnd('/', '\\')) };
            foreach (var f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    var file = f;
                    b.m_files[Path.GetRelativePath(folder, f).Replace('\\', '/')] = () => File.ReadAllBytes(file);
                }
            return b;
        }

        // null: the bytes are not a zip.
        internal static AssetBundle FromZip(string name, byte[] zip)
        {
            if (zip == null || zip.Length < 4 || zip[0] != 'P' || zip[1] != 'K') return null;
            var b = new AssetBundle { m_name = name };
            using (var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                foreach (var e in archive.Entries.Where(e => !e.FullName.EndsWith("/")))
                {
                    var ms = new MemoryStream();
                    using (var s = e.Open()) s.CopyTo(ms);
                    var data = ms.ToArray();
                    b.m_files[e.FullName.Replace('\\', '/').TrimStart('/')] = () => data;
                }
            return b;
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            if (m_destroyed) return null;
            var key = name.Replace('\\', '/').TrimStart('/');
            var file = m_files.ContainsKey(key) ? key
                : m_files.Keys.Where(k => string.Equals(Path.GetFileName(k), key, StringComparison.OrdinalIgnoreCase)
                                       || string.Equals(Path.GetFileNameWithoutExtension(k), key, StringComparison.OrdinalIgnoreCase))
                              .OrderBy(k => k, StringComparer.Ordinal).FirstOrDefault();
            return AssetFiles.Load(m_loaded, file ?? "?" + key, file == null ? null : m_files[file], Path.GetFileNameWithoutExtension(key), type);
        }

        /// <summary>
        /// The argument is ignored: unlike Unity, where true also destroys the assets already
        /// loaded from the bundle, those stay, and only later LoadAsset calls give null.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
    }

    public static class Caching
    {
        public static bool ready => true;
        public static int expirationDelay { get; set; } = 150 * 24 * 3600;

        static string Folder => Path.Combine(Application.persistentDataPath, "UnityCache");

        internal static string PathFor(string url, int version) =>
            Path.Combine(Folder, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + "_" + version + ".zip");

        public static bool IsVersionCached(string url, int version) => WWW.LocalPath(url) is string p ? Directory.Exists(p) : File.Exists(PathFor(url, version));

        /// <summary>
        /// Always answers true after deleting the folder, unlike Unity, which answers false when a
        /// cached file is in use.
        /// </summary>
        public static bool CleanCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }
}
