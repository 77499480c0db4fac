// Stand-in for DOTween: Tween, the base of every tween and sequence. A tween has a position in
// time (its delay, then its loops); Goto moves it there, sets the animated values and fires the
// completion. The runner (DOTweenRunner) moves the playing tweens on each engine frame and kills
// those whose target was destroyed; a sequence moves the tweens nested in it.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float delay;
        internal int loops = 1;                 // -1: forever
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal object id;
        internal object target;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;      // advances on unscaled time
        internal TweenCallback onComplete;

        internal bool active = true;            // false once killed
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool started;                  // start values captured
        internal float time;                    // position, delay included
        internal Sequence parent;               // set while nested in a sequence
        int _lastLoop;

        internal Tween()
        {
        }

        // Length of one loop, delay excluded.
        internal abstract float LoopDuration { get; }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + LoopDuration * loops; }
        }

        // Called once, when the tween first leaves its delay.
        internal virtual void Startup()
        {
        }

        // Sets the state at loopTime (0..LoopDuration) of loop loopIndex.
        internal abstract void Render(float loopTime, int loopIndex, bool callbacks);

        internal bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        internal void Goto(float to, bool callbacks)
        {
            float full = FullDuration;
            if (to > full) to = full;
            if (to < 0f) to = 0f;
            time = to;

            if (to < delay)
            {
                if (started)
                {
                    Render(0f, 0, false);
                }
                _lastLoop = 0;
                isComplete = false;
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }

            float d = LoopDuration;
            bool atEnd = loops >= 0 && to >= full;
            int loop;
            float local;
            if (atEnd)
            {
                loop = loops - 1;
                local = d;
            }
            else if (d <= 0f)
            {
                loop = 0;
                local = 0f;
            }
            else
            {
                float pos = to - delay;
                loop = (int)Math.Floor(pos / d);
                local = pos - loop * d;
            }

            if (loop > _lastLoop)
            {
                // Finish the loop that was running, then begin the new one from its start.
                Render(d, _lastLoop, callbacks);
                Render(0f, loop, false);
            }
            _lastLoop = loop;
            Render(local, loop, callbacks);

            if (atEnd)
            {
                if (!isComplete)
                {
                    isComplete = true;
                    if (parent == null) isPlaying = false;
                    if (callbacks && onComplete != null) onComplete();
                }
            }
            else
            {
                isComplete = false;
            }
        }

        // One frame of the runner.
        internal void Advance(float dt)
        {
            Goto(time + dt, true);
            if (isComplete && autoKill)
            {
                DoKill(false);
            }
        }

        internal void DoPlay()
        {
            if (active && !isComplete) isPlaying = true;
        }

        internal void DoRestart(bool includeDelay)
        {
            if (!active) return;
            Goto(includeDelay ? 0f : delay, false);
            isComplete = false;
            isPlaying = true;
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || loops < 0) return;
            Goto(FullDuration, withCallbacks);
            if (parent == null && autoKill) DoKill(false);
        }

        internal void DoKill(bool complete)
        {
            if (!active || parent != null) return;
            if (complete) DoComplete(true);
            Deactivate();
        }

        internal virtual void Deactivate()
        {
            active = false;
            isPlaying = false;
            DOTween.Unregister(this);
        }
    }
}
