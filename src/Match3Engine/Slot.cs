using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// One cell of the board. It holds the chip (through its SlotForChip) and the pieces laid on the
    /// cell, and passes matches, explosions and clears on to them: a block, a rope lock, honey or
    /// the chip's shell takes the hit instead of the chip; jelly under the chip breaks with it.
    /// </summary>
    public class Slot : MonoBehaviour
    {
        public int x;
        public int y;

        /// <summary>
        /// False while a piece on the cell holds its chip in place: nothing falls into, out of or
        /// through it.
        /// </summary>
        public bool gravity = true;

        /// <summary>
        /// True while something else animates this cell; gravity leaves it alone.
        /// </summary>
        public bool waitChip;

        /// <summary>
        /// True while honey covers the cell.
        /// </summary>
        public bool locked;

        public Slot topSlot;
        public Slot bottomSlot;
        public Slot leftSlot;
        public Slot rightSlot;

        internal Jelly jelly;
        internal Transporter transporter;
        internal Portal portal;
        internal Obstacle obstacle;
        internal Collector collector;

        /// <summary>
        /// True when no chip can come straight down into this cell (SlotGravity.Reshading).
        /// </summary>
        internal bool shadow;

        Block _block;
        Honey _honey;
        Lock _lock;
        SlotForChip _slotForChip;
        readonly bool[] _walls = new bool[9];

        void Awake()
        {
            _slotForChip = GetComponent<SlotForChip>();
        }

        public Slot this[Side side]
        {
            get { return GetNearSlot(side); }
        }

        public Slot GetNearSlot(Side side)
        {
            return FieldAssistant.main.GetNearSlot(x, y, side);
        }

        public Chip GetChip()
        {
            return _slotForChip.GetChip();
        }

        public void SetChip(Chip chip)
        {
            _slotForChip.SetChip(chip);
        }

        public Block GetBlock()
        {
            return _block;
        }

        public void SetBlock(Block block)
        {
            _block = block;
        }

        public Jelly GetJelly()
        {
            return jelly;
        }

        public Honey GetHoney()
        {
            return _honey;
        }

        public void SetHoney(Honey honey)
        {
            _honey = honey;
        }

        public Lock GetLock()
        {
            return _lock;
        }

        public void SetLock(Lock lockItem)
        {
            _lock = lockItem;
        }

        public Transporter GetTransporter()
        {
            return transporter;
        }

        public Portal GetPortal()
        {
            return portal;
        }

        public Obstacle GetObstacle()
        {
            return obstacle;
        }

        public Collector GetCollector()
        {
            return collector;
        }

        /// <summary>
        /// A wall on this side stops swaps and falls across it.
        /// </summary>
        public void SetWall(Side side)
        {
            _walls[(int)side] = true;
        }

        internal bool HasWall(Side side)
        {
            return _walls[(int)side];
        }

        public bool rightWall
        {
            get { return _walls[(int)Side.Right]; }
        }

        /// <summary>
        /// withChip: the chip here is part of the match. withNear: the four neighbours feel a match
        /// next to them (friable chips break, blocks and honey crack).
        /// </summary>
        public void ProcessMatch(bool withChip, bool withNear)
        {
            var chip = GetChip();
            int id = chip ? chip.id : -1;
            if (withChip)
            {
                bool absorbed = false;
                if (_honey)
                    absorbed = true;
                if (_block)
                    absorbed |= _block.ProcessMatchIn();
                if (_lock)
                    absorbed |= _lock.ProcessMatchIn();
                if (chip && chip.shell)
                    absorbed |= chip.shell.ProcessMatchIn();
                if (jelly)
                    jelly.ProcessMatchIn();
                if (!absorbed && chip)
                    chip.DestroyChip();
            }
            if (withNear)
            {
                foreach (var side in Utils.straightSides)
                {
                    var near = GetNearSlot(side);
                    if (near)
                        near.ProcessMatchNear(id);
                }
            }
        }

        internal void ProcessMatchNear(int nearId)
        {
            if (_honey)
            {
                _honey.ProcessMatchNear(nearId);
                return;
            }
            if (_block)
            {
                _block.ProcessMatchNear(nearId);
                return;
            }
            if (_lock && _lock.ProcessMatchNear(nearId))
                return;
            var chip = GetChip();
            if (!chip || chip.destroing)
                return;
            if (chip.shell && chip.shell.ProcessMatchNear(nearId))
                return;
            if (chip.onMatchNear != null)
                chip.onMatchNear(nearId);
            else if (chip.friable)
                chip.DestroyChip();
        }

        /// <summary>
        /// Also run by Invoke("ProcessExplode", delay) for the cells of a blast.
        /// </summary>
        public void ProcessExplode()
        {
            if (_honey)
            {
                _honey.ProcessExplodeIn();
                return;
            }
            var chip = GetChip();
            bool absorbed = false;
            if (_block)
                absorbed |= _block.ProcessExplodeIn();
            if (_lock)
                absorbed |= _lock.ProcessExplodeIn();
            if (chip && chip.shell)
                absorbed |= chip.shell.ProcessExplodeIn();
            if (jelly)
                jelly.ProcessExplodeIn();
            if (!absorbed && chip)
                chip.DestroyChip();
        }

        /// <summary>
        /// Removes everything on the cell whatever its locks.
        /// </summary>
        public void ProcessClear()
        {
            if (_honey)
                _honey.ProcessClear();
            if (_block)
                _block.ProcessClear();
            if (_lock)
                _lock.ProcessClear();
            var chip = GetChip();
            if (chip && chip.shell)
                chip.shell.ProcessClear();
            if (jelly)
                jelly.ProcessClear();
            if (chip)
                chip.ClearChip();
        }

        /// <summary>
        /// A hammer hits the cell as an explosion does. False when there was nothing to hit.
        /// </summary>
        public bool ProcessBooster(BoosterType type)
        {
            var chip = GetChip();
            if (!_honey && !_block && !_lock && !jelly && !chip)
                return false;
            if (chip && !_honey && !_block && !_lock && !chip.shell && chip.lockDestroy)
                return false;
            ProcessExplode();
            return true;
        }
    }
}
