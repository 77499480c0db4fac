using System.IO;

namespace Game.Tests
{
    /// <summary>Paths under the project's root, found from the test's folder.</summary>
    public static class Repo
    {
        public static string Path(string relative)
        {
            var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(System.IO.Path.Combine(dir.FullName, "Game.slnx")))
            {
                dir = dir.Parent;
            }
            return System.IO.Path.Combine(dir.FullName, relative);
        }
    }
}
