// Stand-in for the Unity engine: UnityEngine.Rendering (namespace imported by src/; no rendering here).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
