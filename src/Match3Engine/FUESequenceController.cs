/*
 * Runs several tutorial controllers one after another. The SequenceFUEs factories are copied into
 * a queue. Each factory is called with the session's game object, and the controller it returns is
 * started with this controller's level. The sequence then waits for that controller's IsFinished
 * flag before moving on. If the session or its logic disappears midway, the sequence destroys
 * itself. On destroy it also destroys the running child and clears the shared current-instance
 * reference when that reference points here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class FUESequenceController : FUEController
    {
        public List<Func<GameObject, FUEController>> SequenceFUEs;
        private Queue<Func<GameObject, FUEController>> _queue;
        private FUEController _current;

        protected override IEnumerator TutorRoutine()
        {
            if(SequenceFUEs == null || SequenceFUEs.Count == 0)
                yield break;

            // The queue is a copy, so dequeuing leaves SequenceFUEs intact.
            _queue = new Queue<Func<GameObject, FUEController>>(SequenceFUEs);
             while (_queue.Count > 0)
             {
                 if (SessionAssistant.main == null || SessionAssistant.logic == null)
                 {
                     Destroy(this);
                     yield break;
                 }
                 
                 _current = _queue.Dequeue()(SessionAssistant.main.gameObject);
                 _current.StartTutor(currLevel);

                 yield return new WaitUntil(() => _current.IsFinished);
             }

             IsFinished = true;
             Destroy(this);
        }

        void OnDestroy()
        {
            if(_current != null)
                Destroy(_current);

            if (currFUEInstance == this)
                currFUEInstance = null;
        }
    }
}
