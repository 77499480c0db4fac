using System.Runtime.CompilerServices;

namespace Game.Tests
{
    /// <summary>Paths under the project's root (found from this source file's place, wherever the tests are built).</summary>
    public static class Repo
    {
        public static string Path(string relative) => System.IO.Path.Combine(Root(), "..", "..", relative);

        static string Root([CallerFilePath] string file = "") => System.IO.Path.GetDirectoryName(file);
    }
}
