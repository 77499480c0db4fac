using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// The common part of every piece that sits in a slot's chip holder. Its ChipBehaviour on the
    /// same GameObject gives the kind (berry, bomb, juice ...) and does the destruction, reached by
    /// name with SendMessage. A chip moves by itself to the slot it belongs to.
    /// </summary>
    public class Chip : MonoBehaviour
    {
        public enum PowerupType
        {
            None,
            Bomb,
            Rainbow
        }

        /// <summary>
        /// Ids of chips that are not colours.
        /// </summary>
        public enum SpecialType
        {
            Brick = 20
        }

        /// <summary>
        /// Board units per second.
        /// </summary>
        const float MOVE_SPEED = 10f;

        /// <summary>
        /// Colour or collect id: chips of one id match each other.
        /// </summary>
        public int id;
        public string chipType;
        public PowerupType powerup;

        public SlotForChip parentSlot;
        /// <summary>
        /// The slot the chip was swapped out of.
        /// </summary>
        public SlotForChip prevSlot;

        public bool lockReplace;
        public bool lockDestroy;
        public bool lockMatch;
        public bool lockSwap;
        public bool lockGravity;
        /// <summary>
        /// Set from DestroyChip until the behaviour is done with it (or refuses it).
        /// </summary>
        public bool destroing;
        public bool matching;
        public bool bonus;
        /// <summary>
        /// Breaks from a match next to it.
        /// </summary>
        public bool friable;
        /// <summary>
        /// Set on chips that melt into a powerup made by their match.
        /// </summary>
        public bool collapseToPowerup;
        /// <summary>
        /// True while the chip travels to its slot.
        /// </summary>
        public bool move;
        /// <summary>
        /// True while a swap animates the chip.
        /// </summary>
        public bool swappingAnim;
        /// <summary>
        /// Changes each time the chip is moved to another slot.
        /// </summary>
        public int movementID;

        public new Animation animation;
        public GameObject artRoot;
        public Transform shellRoot;
        public Shell shell;

        public Func<bool> onHide;
        public Func<int, bool> onMatchNear;

        void Awake()
        {
            if (!animation)
                animation = GetComponent<Animation>();
            if (!artRoot)
            {
                artRoot = new GameObject("Art");
                artRoot.transform.SetParent(transform, false);
            }
            if (FieldAssistant.main && !FieldAssistant.main.allChips.Contains(this))
                FieldAssistant.main.allChips.Add(this);
        }

        void OnDestroy()
        {
            ParentRemove();
            if (FieldAssistant.main)
                FieldAssistant.main.allChips.Remove(this);
        }

        void Update()
        {
            if (!parentSlot || swappingAnim || (parentSlot.slot && parentSlot.slot.waitChip))
                return;
            var target = parentSlot.transform.position;
            if (transform.position != target)
            {
                move = true;
                transform.position = Vector3.MoveTowards(transform.position, target, MOVE_SPEED * Time.deltaTime);
            }
            if (transform.position == target)
                move = false;
        }

        public void DestroyChip()
        {
            if (destroing)
                return;
            destroing = true;
            SendMessage(Constants.DESTROY_CHIP_FUNC, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Destruction that ignores the destroy lock; a behaviour without its own clear function
        /// is destroyed the plain way.
        /// </summary>
        internal void ClearChip()
        {
            if (destroing)
                return;
            var behaviour = GetComponent<ChipBehaviour>();
            if (behaviour && HasClearFunction(behaviour.GetType()))
            {
                destroing = true;
                SendMessage(Constants.CLEAR_CHIP_FUNC, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                lockDestroy = false;
                DestroyChip();
            }
        }

        static bool HasClearFunction(Type type)
        {
            for (; type != null && type != typeof(ChipBehaviour); type = type.BaseType)
                if (type.GetMethod(Constants.CLEAR_CHIP_FUNC, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) != null)
                    return true;
            return false;
        }

        /// <summary>
        /// Takes the chip off the board without collecting it and returns it to its pool.
        /// </summary>
        public void HideChip()
        {
            if (onHide != null && !onHide())
                return;
            ParentRemove();
            var behaviour = GetComponent<ChipBehaviour>();
            if (behaviour)
                behaviour.Despawn();
            else
                Destroy(gameObject);
        }

        /// <summary>
        /// Leaves the slot; the slot is emptied only if it still holds this chip.
        /// </summary>
        public void ParentRemove()
        {
            if (!parentSlot)
                return;
            if (parentSlot.GetChip() == this)
                parentSlot.SetChip(null);
            parentSlot = null;
        }

        public void PoolEnter()
        {
            ParentRemove();
            prevSlot = null;
            if (FieldAssistant.main)
                FieldAssistant.main.allChips.Remove(this);
        }

        /// <summary>
        /// Clears what the last use left; the behaviour sets its own flags after this.
        /// </summary>
        public void PoolExit()
        {
            lockReplace = lockDestroy = lockMatch = lockSwap = lockGravity = false;
            destroing = matching = bonus = friable = collapseToPowerup = move = swappingAnim = false;
            shell = null;
            prevSlot = null;
            artRoot.SetActive(true);
            transform.localScale = Vector3.one;
            if (FieldAssistant.main && !FieldAssistant.main.allChips.Contains(this))
                FieldAssistant.main.allChips.Add(this);
        }

        /// <summary>
        /// Sets off a bomb in place; this spends a move.
        /// </summary>
        public void ActivatePowerup()
        {
            if (powerup != PowerupType.Bomb || destroing || !parentSlot)
                return;
            SessionAssistant.MovesCount--;
            DestroyChip();
        }
    }
}
