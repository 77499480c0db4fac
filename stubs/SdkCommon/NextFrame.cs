// Stand-in support shared by the client SDK stand-ins (no library of its own): the real SDKs answer
// from native code a frame or more after the game's call, and their callers rely on that (they open a
// waiting window or record a "sent" event right after the call). This queue runs the stand-ins' answers
// on the next frame of the engine stand-in's loop, through one hidden object kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    internal static class NextFrame
    {
        static readonly Queue<Action> s_queue = new Queue<Action>();
        static Runner s_runner;

        public static void Post(Action action)
        {
            if (s_runner == null)
            {
                // A destroyed runner means a fresh engine world: answers meant for the old one are dropped.
                s_queue.Clear();
                var go = new GameObject("SdkStandInCallbacks");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_runner = go.AddComponent<Runner>();
            }
            s_queue.Enqueue(action);
        }

        internal class Runner : MonoBehaviour
        {
            void Update()
            {
                // Answers posted while these run wait for the following frame.
                for (int n = s_queue.Count; n > 0 && s_queue.Count > 0; n--)
                {
                    s_queue.Dequeue()();
                }
            }
        }
    }
}
