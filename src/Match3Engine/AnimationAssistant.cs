using System;
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Moves on the board that the player makes or sees: the swap of two chips, the push of an
    /// explosion and the flights of new pieces onto the board.
    /// </summary>
    public class AnimationAssistant : MonoBehaviour
    {
        public static AnimationAssistant main;

        /// <summary>
        /// Seconds one swap takes (and the same again to swap back).
        /// </summary>
        public float swapDuration = 0.2f;

        /// <summary>
        /// A swap is kept and counts as a move even when it makes no match (swap booster).
        /// </summary>
        public bool forceSwap;

        /// <summary>
        /// When set, only the swaps it accepts are made (tutorials).
        /// </summary>
        public Func<Chip, Chip, bool> SwapChecker;

        void Awake()
        {
            main = this;
        }

        /// <summary>
        /// Swaps two neighbouring chips when the board is at rest. The swap is kept when it makes
        /// a match, sets off a powerup or mixes two, or is forced; then it spends a move. Otherwise
        /// the chips go back.
        /// </summary>
        public void SwapTwoItem(Chip a, Chip b)
        {
            var session = SessionAssistant.main;
            if (!session || !SessionAssistant.IsPlaying || !session.CanIWait())
                return;
            if (!a || !b || !a.parentSlot || !b.parentSlot)
                return;
            var slotA = a.parentSlot.slot;
            var slotB = b.parentSlot.slot;
            if (!FieldAssistant.main.CanMakeSwap(slotA.x, slotA.y, slotB.x, slotB.y, true))
                return;
            if (SwapChecker != null && !SwapChecker(a, b))
                return;
            StartCoroutine(SwapRoutine(a, b));
        }

        IEnumerator SwapRoutine(Chip a, Chip b)
        {
            var session = SessionAssistant.main;
            session.animate++;
            var slotA = a.parentSlot;
            var slotB = b.parentSlot;

            yield return StartCoroutine(MoveRoutine(a, b, slotA.transform.position, slotB.transform.position));

            a.prevSlot = slotA;
            b.prevSlot = slotB;
            slotB.SetChip(a);
            slotA.SetChip(b);
            a.transform.position = slotB.transform.position;
            b.transform.position = slotA.transform.position;
            a.move = b.move = false;

            if (session.ResolveSwap(a, b, forceSwap))
            {
                AudioAssistant.Shot(Constants.SWAP_SUCCESS_SOUND);
            }
            else
            {
                AudioAssistant.Shot(Constants.SWAP_FAILED_SOUND);
                yield return StartCoroutine(MoveRoutine(a, b, slotB.transform.position, slotA.transform.position));
                if (a && b && a.parentSlot == slotB && b.parentSlot == slotA)
                {
                    slotA.SetChip(a);
                    slotB.SetChip(b);
                    a.transform.position = slotA.transform.position;
                    b.transform.position = slotB.transform.position;
                    a.move = b.move = false;
                }
            }
            session.animate--;
        }

        IEnumerator MoveRoutine(Chip a, Chip b, Vector3 posA, Vector3 posB)
        {
            a.swappingAnim = b.swappingAnim = true;
            for (float t = 0f; t < swapDuration; t += Time.deltaTime)
            {
                if (!a || !b)
                    break;
                a.transform.position = Vector3.Lerp(posA, posB, t / swapDuration);
                b.transform.position = Vector3.Lerp(posB, posA, t / swapDuration);
                yield return null;
            }
            if (a)
                a.swappingAnim = false;
            if (b)
                b.swappingAnim = false;
        }

        /// <summary>
        /// Pushes the art of the chips within radius of center away from it and lets it spring back.
        /// </summary>
        public void Explode(Vector3 center, float radius, float force, float duration)
        {
            foreach (var chip in FieldAssistant.main.allChips.ToArray())
            {
                if (!chip || !chip.parentSlot || chip.destroing)
                    continue;
                var offset = chip.transform.position - center;
                float distance = offset.magnitude;
                if (distance <= 0f || distance > radius)
                    continue;
                var push = offset.normalized * force * 0.01f * (1f - distance / radius);
                StartCoroutine(PushRoutine(chip.artRoot.transform, push, duration));
            }
        }

        IEnumerator PushRoutine(Transform art, Vector3 push, float duration)
        {
            for (float t = 0f; t < duration * 2f && art; t += Time.deltaTime)
            {
                art.localPosition = push * Mathf.Sin(Mathf.PI * t / (duration * 2f));
                yield return null;
            }
            if (art)
                art.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Flies a new rainbow to target: a punch of punchDuration seconds along punch while it
        /// grows from startScale to upScale, then a flight at flySpeed (no shorter than
        /// minFlyDuration) back to its own size. Returns the whole duration.
        /// </summary>
        public float NewRainbowFlyTo(Transform item, Vector3 target, Vector3 punch, float punchDuration, float startScale, float upScale, float minFlyDuration, float flySpeed)
        {
            return CollectElemFlyTo(item, target, punch, punchDuration, startScale, upScale, minFlyDuration, false, flySpeed);
        }

        /// <summary>
        /// As NewRainbowFlyTo; hide: the item fades to nothing as it arrives.
        /// </summary>
        public float CollectElemFlyTo(Transform item, Vector3 target, Vector3 punch, float punchDuration, float startScale, float upScale, float minFlyDuration, bool hide, float flySpeed)
        {
            var punchEnd = item.position + punch;
            float flyDuration = Mathf.Max(minFlyDuration, Vector3.Distance(punchEnd, target) / flySpeed);
            StartCoroutine(FlyRoutine(item, target, punchEnd, punchDuration, startScale, upScale, flyDuration, hide));
            return punchDuration + flyDuration;
        }

        IEnumerator FlyRoutine(Transform item, Vector3 target, Vector3 punchEnd, float punchDuration, float startScale, float upScale, float flyDuration, bool hide)
        {
            var size = item.localScale;
            var start = item.position;
            for (float t = 0f; t < punchDuration && item; t += Time.deltaTime)
            {
                float k = t / punchDuration;
                item.position = Vector3.Lerp(start, punchEnd, k);
                item.localScale = size * Mathf.Lerp(startScale, upScale, k);
                yield return null;
            }
            for (float t = 0f; t < flyDuration && item; t += Time.deltaTime)
            {
                float k = t / flyDuration;
                item.position = Vector3.Lerp(punchEnd, target, k);
                item.localScale = size * Mathf.Lerp(upScale, hide ? 0f : 1f, k);
                yield return null;
            }
            if (item)
            {
                item.position = target;
                item.localScale = hide ? Vector3.zero : size;
            }
        }
    }
}
