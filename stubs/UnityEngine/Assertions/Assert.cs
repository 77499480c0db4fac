// Stand-in for the Unity engine: UnityEngine.Assertions.Assert (namespace imported by src/; no member is called).

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
