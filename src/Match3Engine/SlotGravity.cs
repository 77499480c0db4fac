namespace Match3Engine
{
    /// <summary>
    /// Falling of chips. Chips fall straight down; a cell that nothing can reach from straight above
    /// (shadowed by a block, a held slot or a hole) is filled from the cells diagonally above it.
    /// </summary>
    public static class SlotGravity
    {
        /// <summary>
        /// Works out again which cells are shadowed, after a piece that holds a cell came or went.
        /// </summary>
        public static void Reshading()
        {
            var fa = FieldAssistant.main;
            if (!fa)
                return;
            for (int x = 0; x < FieldAssistant.fieldWidth; x++)
            {
                // From the top down: a cell is fed when it has a generator or a portal output, or
                // the cell above it is fed and lets chips through.
                for (int y = FieldAssistant.fieldHeight - 1; y >= 0; y--)
                {
                    var s = fa.GetSlot(x, y);
                    if (!s)
                        continue;
                    bool fed = s.GetComponent<SlotGenerator>() || (s.GetPortal() && s.GetPortal().id > 0);
                    var top = s.topSlot;
                    if (!fed && top && top.gravity && !top.shadow && !s.HasWall(Side.Top))
                        fed = true;
                    s.shadow = !fed;
                }
            }
        }

        /// <summary>
        /// Moves every chip that can fall one cell down (or diagonally into a shadowed cell). Rows
        /// are handled from the bottom up, so a whole column drops in one pass. True if any chip
        /// moved.
        /// </summary>
        internal static bool Fall()
        {
            var fa = FieldAssistant.main;
            bool moved = false;
            for (int y = 0; y < FieldAssistant.fieldHeight; y++)
            {
                for (int x = 0; x < FieldAssistant.fieldWidth; x++)
                {
                    var s = fa.GetSlot(x, y);
                    if (!CanReceive(s))
                        continue;
                    Slot from = null;
                    if (CanFall(s.topSlot) && !s.HasWall(Side.Top))
                        from = s.topSlot;
                    else if (s.shadow)
                    {
                        var left = fa.GetSlot(x - 1, y + 1);
                        var right = fa.GetSlot(x + 1, y + 1);
                        // A diagonal chip slides only when it cannot fall straight down itself.
                        if (CanFall(left) && !CanReceive(left.bottomSlot))
                            from = left;
                        else if (CanFall(right) && !CanReceive(right.bottomSlot))
                            from = right;
                    }
                    if (from == null)
                        continue;
                    var chip = from.GetChip();
                    s.SetChip(chip);
                    chip.movementID = SessionAssistant.main.GetMovementID();
                    moved = true;
                }
            }
            return moved;
        }

        internal static bool CanReceive(Slot s)
        {
            return s && !s.GetChip() && s.gravity && !s.waitChip && !s.locked && !s.GetBlock();
        }

        static bool CanFall(Slot s)
        {
            if (!s || !s.gravity || s.waitChip || s.locked)
                return false;
            var chip = s.GetChip();
            return chip && !chip.lockGravity && !chip.destroing && !chip.matching && !chip.swappingAnim;
        }
    }
}
