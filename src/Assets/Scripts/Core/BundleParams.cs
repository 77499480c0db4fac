namespace Assets.Scripts.Core
{
    /// <summary>
    /// One asset bundle from the server's bundle list: its name, version, the full version used
    /// for caching, and the URL it is downloaded from.
    /// </summary>
    public class BundleParams
    {
        public string name;
        public int version;
        public int fullVersion;
        public string fileName;
    }
}
