// Stand-in for the Unity engine: AsyncOperation — an operation a coroutine can yield; it resumes once isDone.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_done;
        public bool isDone => m_done;
        public float progress => m_done ? 1f : 0f;
    }
}
