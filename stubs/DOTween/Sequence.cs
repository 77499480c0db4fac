// Stand-in for DOTween: Sequence, a tween made of other tweens placed on a timeline (Append puts
// a tween after everything before it, Join alongside the last one placed, intervals add empty
// time). The sequence moves its tweens to their place in its own time; they take their start
// values when the sequence first reaches them.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        struct Item
        {
            public float start;
            public Tween tween;
        }

        readonly List<Item> _items = new List<Item>();
        float _end;          // length of the timeline
        float _lastStart;    // where the last placed tween starts (for Join)
        float _lastTime;     // timeline time of the last Render

        internal Sequence()
        {
        }

        internal override float LoopDuration
        {
            get { return _end; }
        }

        internal void Place(Tween t, float start)
        {
            DOTween.Unregister(t);
            t.parent = this;
            t.isPlaying = true;
            if (t.loops < 0) t.loops = 1;
            _items.Add(new Item { start = start, tween = t });
            _lastStart = start;
            float end = start + t.FullDuration;
            if (end > _end) _end = end;
        }

        internal void DoAppend(Tween t)
        {
            Place(t, _end);
        }

        internal void DoJoin(Tween t)
        {
            Place(t, _lastStart);
        }

        internal void DoAppendInterval(float interval)
        {
            _end += interval;
        }

        internal void DoPrependInterval(float interval)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                Item it = _items[i];
                it.start += interval;
                _items[i] = it;
            }
            _lastStart += interval;
            _end += interval;
        }

        internal override void Render(float loopTime, int loopIndex, bool callbacks)
        {
            float t = loopType == LoopType.Yoyo && loopIndex % 2 == 1 ? _end - loopTime : loopTime;
            bool forward = t >= _lastTime;
            _lastTime = t;
            if (forward)
            {
                // In timeline order, so a later tween on the same value takes its start from the
                // end of the earlier one.
                for (int i = 0; i < _items.Count; i++)
                {
                    Tween tw = _items[i].tween;
                    float local = t - _items[i].start;
                    if (!tw.active || (local < 0f && !tw.started)) continue;
                    float clamped = local < 0f ? 0f : local > tw.FullDuration ? tw.FullDuration : local;
                    if (tw.started && clamped == tw.time && (tw.isComplete || clamped < tw.FullDuration)) continue;
                    tw.Goto(clamped, callbacks);
                }
            }
            else
            {
                // Backwards in reverse order, so the earliest tween sets the start values last.
                for (int i = _items.Count - 1; i >= 0; i--)
                {
                    Tween tw = _items[i].tween;
                    if (!tw.active || !tw.started) continue;
                    float local = t - _items[i].start;
                    tw.Goto(local < 0f ? 0f : local, false);
                }
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (Item it in _items)
            {
                it.tween.active = false;
                it.tween.isPlaying = false;
            }
        }
    }
}
