/*
 * Shifts chips one slot along a chain of linked transporters after each player move. The Main
 * transporter sees a new move in Update and starts a routine that hands its chip to Next, or to
 * Prev when Inverse. Each non-Main link records its own chip, animates the incoming one and passes
 * its own on, so the shift stops on reaching Main. The routine then polls FinishMoveForward or
 * FinishMoveBackward, which commit chips to slots only once every later link has finished
 * animating.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Match3Engine {
    public class Transporter : Immovable {
        public int       TransportId;
        public Sprite[]  sprites;

        public SpriteRenderer Substrate;
        public float          MoveDelay;

        public        float       MoveDuration = 0.3f;
        public        bool        Inverse;
        public        Transporter Next;
        public        Transporter Prev;
        public        bool        Main;
        /// <summary>
        /// False from the start of a slide or teleport until the chip has arrived; the finish
        /// methods commit nothing while it is false.
        /// </summary>
        public        bool        ReadyToSetChip { get; private set; }

        private       float       _prevMoveTime;
        private       Side        _nextSide;
        private       Side        _prevSide;
        private       int         _lastMovesCount;
        private       Chip        _currChip;
        private       Coroutine   _moveCoroutineRef;
        private       Vector3     _prevChipPos;
        private       Chip        _prevChip;

        private bool _moving;

        private bool movingChipInNear;

        protected void Awake() {
        }

        protected void Start() {
            // Passing the existing chip through SetChip aligns the slot's gravity flag with it.
            // Main records the current move count, so moves made before it started do not trigger
            // a shift.
            SetChip(slot.GetChip());
            if ( Main ) {
                _lastMovesCount = SessionAssistant.MovesCount;
            }
            CheckSubstrateForChip(GetChip());
        }

        protected void Update() {
            // The count is updated even while a routine is running, so a move that arrives during
            // a shift is skipped rather than queued.
            if ( Main && _lastMovesCount != SessionAssistant.MovesCount && SessionAssistant.MovesCount > 0 && !SessionAssistant.logic.IsFinished ) {
                _lastMovesCount = SessionAssistant.MovesCount;
                if ( _moveCoroutineRef != null ) {
                    return;
                }
                _moveCoroutineRef = StartCoroutine(StartMovingChipsRoutine(0.1f));
            }
        }

        /// <summary>
        /// Stores the side facing each neighbour. A neighbour that is not adjacent gives Side.Null,
        /// which later makes chips teleport instead of slide.
        /// </summary>
        public override void Initialize() {
            if ( Next ) {
                _nextSide = GetNeighborSide(Next.slot);
            }
            if ( Prev ) {
                _prevSide = GetNeighborSide(Prev.slot);
            }
        }

        private IEnumerator StartMovingChipsRoutine(float delay) {
            yield return new WaitForSeconds(delay);

            yield return StartCoroutine(Utils.WaitFor(() => SessionAssistant.main.CanIWait(), .2f));

            if ( SessionAssistant.MovesCount <= 0 ) {
                _moveCoroutineRef = null;
                yield break;
            }

            // Both counters stay raised for the whole shift and are lowered together at the end of
            // this routine.
            SessionAssistant.main.animate++;
            SessionAssistant.main.matching++;

            var chip = GetChip();
            movingChipInNear = true;
            // Main needs a Prev when Inverse and a Next otherwise; the missing link throws here.
            if ( Inverse ) {
                Prev.MoveBackward(slot, chip);
                yield return new WaitUntil(() => Prev.FinishMoveBackward(slot, chip));
            } else {
                Next.MoveForward(slot, chip);
                yield return new WaitUntil(() => Next.FinishMoveForward(slot, chip));
            }

            yield return new WaitForSeconds(0.1f);

            SessionAssistant.EventCount++;

            SessionAssistant.main.animate--;
            SessionAssistant.main.matching--;

            _moveCoroutineRef = null;

            SlotGravity.Reshading();
        }

        /// <summary>
        /// The current chip is read before any slot changes, so it is the chip passed on to Next
        /// while the incoming one animates in. Main does not pass its chip on because its routine
        /// already sent it, and that is what closes a looped chain.
        /// </summary>
        protected void MoveForward(Slot fromSlot, Chip chip) {
            var currChip = GetChip();

            if ( _prevSide == Side.Null ) {
                StartCoroutine(TeleportChipRoutine(fromSlot, chip));
            } else {
                StartCoroutine(MoveChipRoutine(fromSlot, chip));
            }

            if ( !Main && Next ) {
                Next.MoveForward(slot, currChip);
            }
        }

        protected void MoveBackward(Slot fromSlot, Chip chip) {
            var currChip = GetChip();

            if ( _nextSide == Side.Null ) {
                StartCoroutine(TeleportChipRoutine(fromSlot, chip));
            } else {
                StartCoroutine(MoveChipRoutine(fromSlot, chip));
            }

            if ( !Main && Prev ) {
                Prev.MoveBackward(slot, currChip);
            }
        }

        /// <summary>
        /// Commits from the far end back. With a loop A(Main) to B to C to A, polling B asks C, C
        /// asks A, and A commits, then C, then B, all in one call. If any link is not yet ready,
        /// the call returns false and nothing is committed.
        /// </summary>
        protected bool FinishMoveForward(Slot fromSlot, Chip chip) {
            if ( !ReadyToSetChip ) {
                return false;
            }

            if ( Main || !Next ) {
                FinishMovingChip(fromSlot, chip);
                return true;
            }

            var currChip = GetChip();
            if ( Next.FinishMoveForward(slot, currChip) ) {
                FinishMovingChip(fromSlot, chip);
                return true;
            }
            return false;
        }

        protected bool FinishMoveBackward(Slot fromSlot, Chip chip) {
            if ( !ReadyToSetChip ) {
                return false;
            }

            var currChip = GetChip();
            if ( Main || !Prev ) {
                FinishMovingChip(fromSlot, chip);
                return true;
            }
            if ( Prev.FinishMoveBackward(slot, currChip) ) {
                FinishMovingChip(fromSlot, chip);
                return true;
            }
            return false;
        }

        protected bool CanFinishMovingBackward(Transporter main) {
            return ReadyToSetChip ? Prev.ReadyToSetChip : false;
        }

        protected bool CanFinishMovingForward(Transporter main) {
            return ReadyToSetChip ? Next.ReadyToSetChip : false;
        }

        public void FinishMoveChip() {
            movingChipInNear = false;
        }

        /// <summary>
        /// Slides the chip and the substrate from the source slot to this one over MoveDuration
        /// seconds of frame time; with the default 0.3, both are halfway after 0.15 s. A request
        /// that arrives while _moving is set is ignored.
        /// </summary>
        protected IEnumerator MoveChipRoutine(Slot fromSlot, Chip chip) {
            if ( _moving )
                yield break;
            var posA = fromSlot.transform.position;
            var posB = slot.transform.position;
            _moving = true;
            ReadyToSetChip = false;

            CheckSubstrateForChip(chip);

            Substrate.transform.position = posA;

            slot.waitChip = true;
            float progress = 0f;
            while ( progress < MoveDuration ) {
                if ( ValidateChip(chip, fromSlot) ) {
                    chip.transform.position = Vector3.Lerp(posA, posB, progress / MoveDuration);
                }
                Substrate.transform.position = Vector3.Lerp(posA, posB, progress / MoveDuration);
                progress += Time.deltaTime;
                yield return 0;
            }

            Substrate.transform.position = posB;
            if ( ValidateChip(chip, fromSlot) ) {
                chip.transform.position = posB;
                chip.movementID = SessionAssistant.main.GetMovementID();
            }

            ReadyToSetChip = true;
        }

        /// <summary>
        /// Finds which neighbour sent the chip by comparing slots and stores the chip, or null if
        /// it was destroyed on the way. It then tells that neighbour its chip has left and clears
        /// _moving so the next shift is accepted.
        /// </summary>
        protected void FinishMovingChip(Slot fromSlot, Chip chip) {
            Transporter from = Prev != null && Prev.slot == fromSlot ? Prev :
                               Next != null && Next.slot == fromSlot ? Next : null;
            slot.waitChip = false;
            SetChip(ValidateChip(chip, fromSlot) ? chip : null);

            if ( from != null )
                from.FinishMoveChip();
            _moving = false;
        }

        /// <summary>
        /// Used when the source slot is not adjacent: fades the chip out, moves it onto this
        /// transporter's transform, fades it in and queues the animation that was playing before.
        /// With no chip it only marks itself ready, so an empty slot moves along the chain too.
        /// </summary>
        private IEnumerator TeleportChipRoutine(Slot fromSlot, Chip chip) {
            if ( _moving ) {
                yield break;
            }
            _moving = true;
            ReadyToSetChip = false;

            CheckSubstrateForChip(chip);

            Substrate.transform.position = slot.transform.position;

            slot.waitChip = true;

            string prevAnimName = string.Empty;
            if ( chip ) {
                var chipAnim = chip.animation;
                if ( chipAnim && chipAnim.GetClipCount() > 0 ) {
                    prevAnimName = Utils.GetCurrAnimationName(chipAnim);
                    chipAnim.Play("FadeOut");
                }
                if ( chipAnim && chipAnim.isPlaying ) {
                    yield return new WaitWhile(() => chipAnim && chipAnim.isPlaying);
                }
                if ( ValidateChip(chip, fromSlot) ) {
                    chip.transform.position = transform.position;
                    chip.movementID = SessionAssistant.main.GetMovementID();
                    if ( chipAnim && chipAnim.GetClipCount() > 0 ) {
                        chipAnim.Play("FadeIn");
                        if ( !string.IsNullOrEmpty(prevAnimName) ) {
                            chipAnim.PlayQueued(prevAnimName);
                        }
                    }
                }
            }
            ReadyToSetChip = true;
        }

        private bool ValidateChip(Chip chip, Slot slot) {
            // The != uses Unity's overloaded equality, so a destroyed chip also counts as null.
            return chip != null && !chip.destroing;
        }

        protected void SetChip(Chip chip) {
            slot.SetChip(chip);
            // A chip that locks gravity turns gravity off for this slot; an empty slot always has
            // gravity on.
            slot.gravity = chip ? !chip.lockGravity : true;
        }

        public Chip GetChip() {
            return slot.GetChip();
        }

        private Side GetNeighborSide(Slot s) {
            foreach ( var side in Utils.allSides ) {
                if ( slot.GetNearSlot(side) == s ) {
                    return side;
                }
            }
            return Side.Null;
        }

        private void CheckSubstrateForChip(Chip chip) {
            if ( chip && chip.lockGravity && chip.lockDestroy ) {
                Substrate.color = new Color(0f, 0f, 0f, 0f);
            } else {
                Substrate.color = Color.white;
            }
        }

    }
}
