using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// The player's touch on the board. A press on a slot raises OnPressStartSlot and its release
    /// OnPressEndSlot; a drag into a neighbour swaps the two chips; a tap raises OnSelectSlot (the
    /// hammer listens) and sets off a bomb. Input stays locked from LockInput until the session
    /// starts or continues; LockSwap leaves taps only.
    /// </summary>
    public class ControlAssistant : MonoBehaviour
    {
        public static Action<Slot> OnSelectSlot;
        public static Action<Slot> OnPressStartSlot;
        public static Action<Slot> OnPressEndSlot;

        static bool _inputLocked;
        static bool _swapLocked;
        static bool _uiOverlap = true;

        Slot _pressed;
        bool _dragged;

        public static void LockInput()
        {
            _inputLocked = true;
        }

        internal static void UnlockInput()
        {
            _inputLocked = false;
        }

        public static void LockSwap()
        {
            _swapLocked = true;
        }

        public static void UnlockSwap()
        {
            _swapLocked = false;
        }

        /// <summary>
        /// While enabled, a press that starts over the UI does not reach the board.
        /// Tutorials disable it so the board can be touched through their masks.
        /// </summary>
        public static void EnableUIOverlap()
        {
            _uiOverlap = true;
        }

        public static void DisableUIOverlap()
        {
            _uiOverlap = false;
        }

        void Update()
        {
            bool down = Input.touchCount > 0 || Input.GetMouseButton(0);
            if (!down)
            {
                if (_pressed)
                    Release();
                return;
            }

            var slot = SlotUnderPointer();
            if (!_pressed)
            {
                if (_inputLocked || !SessionAssistant.IsPlaying || !slot || (_uiOverlap && IsOverWindow()))
                    return;
                _pressed = slot;
                _dragged = false;
                if (OnPressStartSlot != null)
                    OnPressStartSlot(slot);
                return;
            }

            if (_dragged || _swapLocked || _inputLocked || !slot || slot == _pressed)
                return;
            // The drag goes to the neighbour in its direction, however far the pointer went.
            int dx = slot.x - _pressed.x;
            int dy = slot.y - _pressed.y;
            var side = Mathf.Abs(dx) >= Mathf.Abs(dy) ? (dx > 0 ? Side.Right : Side.Left) : (dy > 0 ? Side.Top : Side.Bottom);
            var target = _pressed.GetNearSlot(side);
            _dragged = true;
            if (target && _pressed.GetChip() && target.GetChip())
                AnimationAssistant.main.SwapTwoItem(_pressed.GetChip(), target.GetChip());
        }

        void Release()
        {
            var slot = _pressed;
            _pressed = null;
            if (OnPressEndSlot != null)
                OnPressEndSlot(slot);
            if (_dragged || _inputLocked)
                return;
            if (OnSelectSlot != null)
                OnSelectSlot(slot);
            var chip = slot.GetChip();
            if (!_swapLocked && chip && chip.powerup == Chip.PowerupType.Bomb && SessionAssistant.main.CanIWait()
                && !FieldAssistant.main.IsSlotLocked(slot))
            {
                SessionAssistant.EventCount++;
                chip.ActivatePowerup();
            }
        }

        static Slot SlotUnderPointer()
        {
            var camera = FieldCamera.Instance ? FieldCamera.Instance.camera : null;
            if (!camera || !FieldAssistant.main)
                return null;
            Vector3 screen = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
            return FieldAssistant.main.GetSlotAt(camera.ScreenToWorldPoint(screen));
        }

        /// <summary>
        /// The pointer is over a UI element (a window or a tutorial mask over the board).
        /// </summary>
        static bool IsOverWindow()
        {
            var events = UnityEngine.EventSystems.EventSystem.current;
            return events && events.IsPointerOverGameObject();
        }
    }
}
