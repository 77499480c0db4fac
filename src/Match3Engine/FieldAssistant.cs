/*
 * Builds a match-3 board from level cell data, keeps the slot grid and lists of what is on it, and
 * answers placement, neighbour and swap questions for the rest of the game. CreateField first
 * clears the previous board, then creates every slot, links neighbours, fills each cell with its
 * chip and layers, and only then adds the pieces that span or pair up several cells (walls,
 * transporter chains, portals, photo, rollers, colour bottles). Chips come from pools through
 * Place, which either hands the chip to its slot or leaves it loose for the caller. An item cache
 * keyed by type, including each base type, lets other code count and list pieces by kind. Delayed
 * powerups reserve their slot and hold SessionAssistant's processing counter until they land.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// The board: builds the slots and pieces of a level from its file, answers where things are,
    /// makes new chips and powerups from the pools, and keeps the lists of what is on the board.
    /// Slot (x, y) has y = 0 at the bottom; the first Row of the level file is the bottom row.
    /// </summary>
    public class FieldAssistant : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it is only valid once this component has woken; the last instance to
        /// wake wins.
        /// </summary>
        public static FieldAssistant main;
        /// <summary>
        /// Copied from the field in CreateField; CreateSlot and GetSlotAt both centre the grid with
        /// these, so they must match the current _slots size.
        /// </summary>
        public static int fieldWidth;
        public static int fieldHeight;

        public Field field;

        /// <summary>
        /// These lists are emptied in ClearField; allSlots and allSlotsForChip are filled by
        /// CreateSlot in the same order, one entry each per slot.
        /// </summary>
        public List<Berry> allBerries = new List<Berry>();
        public List<Bomb> allBombs = new List<Bomb>();
        public List<Rainbow> allRainbows = new List<Rainbow>();
        public List<Juice> allJuices = new List<Juice>();
        public List<Nut> allNuts = new List<Nut>();
        public List<Chip> allChips = new List<Chip>();
        public List<Slot> allSlots = new List<Slot>();
        public List<SlotForChip> allSlotsForChip = new List<SlotForChip>();

        /// <summary>
        /// Distance between neighbouring slots in the field's own units.
        /// </summary>
        internal readonly float CellSize = 1f;

        /// <summary>
        /// Parent of every slot and piece of the current board; destroying it in ClearField removes
        /// whatever was not returned to a pool, and GetSlotAt returns null while it is missing.
        /// </summary>
        internal Transform root;
        /// <summary>
        /// One generator per slot whose cell is marked birth, added when the slot is created.
        /// </summary>
        internal readonly List<SlotGenerator> generators = new List<SlotGenerator>();

        /// <summary>
        /// Starts as 0 by 0 so GetSlot and GetWater return null instead of throwing before any
        /// board is built.
        /// </summary>
        Slot[,] _slots = new Slot[0, 0];
        Water[,] _waters = new Water[0, 0];
        /// <summary>
        /// Type to live list of items; an item sits in the list of its own type and of each base
        /// type below MonoBehaviour.
        /// </summary>
        readonly Dictionary<Type, List<MonoBehaviour>> _cache = new Dictionary<Type, List<MonoBehaviour>>();
        /// <summary>
        /// Slots reserved by AddPowerupRoutine while its delay runs; CanReplaceChip refuses them so
        /// no second powerup picks the same slot.
        /// </summary>
        readonly HashSet<Slot> _powerupSlots = new HashSet<Slot>();

        void Awake()
        {
            main = this;
        }

        #region Building

        /// <summary>
        /// The order matters: slots must all exist before neighbours are linked, chips must be
        /// placed before pieces that hide them, and FillCell must record photo cells and portals
        /// before CreatePhoto and CreatePortals read them.
        /// </summary>
        public void CreateField(Field newField, Match3Level.FieldData fd)
        {
            // Runs first so pooled pieces of the old board go back to their pools before the
            // arrays and lists are replaced.
            ClearField();

            field = newField;
            fieldWidth = field.width;
            fieldHeight = field.height;
            _slots = new Slot[fieldWidth, fieldHeight];
            _waters = new Water[fieldWidth, fieldHeight];

            // A fresh root each time; ClearField has destroyed the previous one.
            root = new GameObject("Field").transform;
            root.SetParent(transform, false);

            // Slots are created row by row from the bottom, left to right, so allSlots keeps that
            // order for the loops below.
            for (int y = 0; y < fieldHeight; y++)
                for (int x = 0; x < fieldWidth; x++)
                    if (fd.GetCell(x, y).exists)
                        CreateSlot(x, y, fd.GetCell(x, y));

            // Links are set only after every slot exists; a missing cell or the board edge leaves
            // the link null.
            foreach (var s in allSlots)
            {
                s.topSlot = GetSlot(s.x, s.y + 1);
                s.bottomSlot = GetSlot(s.x, s.y - 1);
                s.leftSlot = GetSlot(s.x - 1, s.y);
                s.rightSlot = GetSlot(s.x + 1, s.y);
            }

            // Because allSlots is in bottom-to-top, left-to-right order, StartColor in FillCell
            // always finds the chips to the left and below already placed.
            foreach (var s in allSlots)
                FillCell(s, fd.GetCell(s.x, s.y));
            // Water draws its borders once every water cell is known.
            foreach (var water in _waters)
                if (water)
                    water.Initialize();

            // Walls, transporters, portals, photo, rollers and colour bottles all need the
            // complete slot grid and the per-cell data FillCell has written.
            CreateWalls(fd);
            CreateTransporters(fd);
            CreatePortals();
            CreatePhoto(fd);
            CreateRollers(fd);
            CreateColorBottles(fd);

            // Every slot gets its own border piece, placed as a child of the slot after all other
            // pieces exist.
            foreach (var s in allSlots)
            {
                var border = ContentAssistant.main.GetItem<FieldBorder>(Constants.FIELD_BORDER);
                border.transform.SetParent(s.transform, false);
                border.slot = s;
                border.Initialize();
            }

            // Called last, once the whole board and all its pieces are in place.
            SlotGravity.Reshading();
        }

        /// <summary>
        /// Returns pooled pieces to their pools and drops the rest of the previous board.
        /// </summary>
        void ClearField()
        {
            // Stops grow animations and delayed powerups still running for the old board, so none
            // of them acts on slots about to be removed.
            StopAllCoroutines();
            // A copy is iterated, so the loop is unaffected if returning a chip changes allChips.
            foreach (var chip in allChips.ToArray())
            {
                // Chips already destroyed compare as null in Unity and are skipped.
                if (!chip)
                    continue;
                chip.ParentRemove();
                var behaviour = chip.GetComponent<ChipBehaviour>();
                // A chip with a DespawnAction goes back to its pool; any other chip is destroyed
                // outright.
                if (behaviour && behaviour.DespawnAction != null)
                    behaviour.Despawn();
                else
                    Destroy(chip.gameObject);
            }
            // Honey is found through the item cache, which must still hold it here since _cache is
            // cleared only at the end.
            foreach (Honey honey in ForceCachedItemsList(typeof(Honey)).ToArray())
                if (honey)
                    honey.Despawn();
            if (root)
                Destroy(root.gameObject);

            // After _cache.Clear below, ForceCachedItemsList makes new lists, so a list fetched
            // from GetCachedItems before this call is no longer updated.
            allBerries.Clear();
            allBombs.Clear();
            allRainbows.Clear();
            allJuices.Clear();
            allNuts.Clear();
            allChips.Clear();
            allSlots.Clear();
            allSlotsForChip.Clear();
            generators.Clear();
            _cache.Clear();
            _powerupSlots.Clear();
        }

        void CreateSlot(int x, int y, Match3Level.CellData cell)
        {
            var go = ContentAssistant.main.GetItem(Constants.EMPTY_SLOT);
            go.name = "Slot " + x + "x" + y;
            go.transform.SetParent(root, false);
            // Centres the grid on root: with fieldWidth 9, x = 0 sits at -4 and x = 8 at 4; with
            // width 8, x = 0 sits at -3.5.
            go.transform.localPosition = new Vector3((x - (fieldWidth - 1) * 0.5f) * CellSize, (y - (fieldHeight - 1) * 0.5f) * CellSize, 0f);

            var slot = go.GetComponent<Slot>();
            slot.x = x;
            slot.y = y;
            _slots[x, y] = slot;
            // field.slots mirrors _slots as plain flags for code that only has the Field.
            field.slots[x, y] = true;
            allSlots.Add(slot);
            allSlotsForChip.Add(go.GetComponent<SlotForChip>());

            // Only cells marked birth get a generator.
            if (cell.birth)
                generators.Add(go.AddComponent<SlotGenerator>());
        }

        /// <summary>
        /// The chip of the cell first, then what lies on it, so the pieces that hold a chip find it.
        /// </summary>
        void FillCell(Slot s, Match3Level.CellData cell)
        {
            int x = s.x;
            int y = s.y;
            var pos = s.transform.position;

            // A whole cell holds an Empty chip and nothing else; the early return skips every
            // layer below.
            if (cell.whole)
            {
                PlaceChip(ContentAssistant.main.GetItem<Empty>(Constants.EMPTY_CHIP), s);
                return;
            }

            // Cells taken by a full block, rock, fruit box, bottle or multi-slot block get no
            // chip, but still go through the layer steps after this block.
            bool blockOnly = cell.blockFull || cell.rock || cell.isFruitBox || cell.ladyBug > 0 || cell.width > 0 || cell.height > 0;
            // Only the first matching case places a chip, so mud wins over a cat, a cat over a
            // moves cap, and so on down to a plain berry.
            if (!blockOnly)
            {
                if (!string.IsNullOrEmpty(cell.mud))
                {
                    var ground = ContentAssistant.main.GetItem<Ground>(Constants.GROUND);
                    ground.GetChip().id = (int)ChipType.Ground;
                    // The mud string is tested for marker substrings, so one cell can carry both
                    // coins and a lock.
                    if (cell.mud.Contains(Match3Level.LevelData.MUD_COINS))
                        ground.SetJewels(1);
                    if (cell.mud.Contains(Match3Level.LevelData.MUD_BLOCK))
                        ground.LockPower = 1;
                    PlaceChip(ground, s);
                    ground.Initialize();
                }
                else if (cell.cat)
                {
                    var cat = ContentAssistant.main.GetItem<Cat>(Constants.CAT);
                    cat.behType = cell.catFunc;
                    PlaceChip(cat, s);
                    cat.Initialize();
                }
                else if (cell.countFreeMoves > 0)
                {
                    // The cap comes from its pool and is placed through Place, which gives it to
                    // slot (x, y) as for any non-loose chip.
                    var cap = MonoSingleton<PoolManager>.Instance.Cap_Pool.GetObject();
                    cap.MovesCount = cell.countFreeMoves;
                    Place(cap, x, y, pos, false);
                    cap.Initialize();
                }
                else if (cell.bombPower > 0)
                    GetNewBomb(x, y, pos, cell.bombPower - 1, false);
                else if (cell.cornColor >= 0)
                    GetNewBombcorn(x, y, pos, cell.cornColor);
                else if (cell.lizardColor > 0 && !cell.lizardBirth && !cell.lizardExtBirth)
                    GetNewLizard(x, y, pos, cell.lizardColor - 1);
                else if (cell.star)
                    GetNewBerryWithStar(x, y, pos, cell.fruit >= 0 ? cell.fruit : StartColor(x, y), cell.ice, cell.locks, false);
                else
                    GetNewBerry(x, y, pos, cell.fruit >= 0 ? cell.fruit : StartColor(x, y), cell.ice, cell.locks, false);
            }

            if (cell.leaf > 0)
            {
                var jelly = PlaceItem<Jelly>(Constants.JELLY, s);
                jelly.level = cell.leaf;
                // field.jellies, like field.blocks and field.lockchip below, records the starting
                // level for the Field map.
                field.jellies[x, y] = cell.leaf;
                s.jelly = jelly;
                jelly.Initialize();
            }
            // Only recorded here; CreatePhoto later gathers every flagged cell into one photo.
            if (cell.photoFrag)
                field.photo[x, y] = 1;

            Block block = null;
            // Only one block per cell: a colour block is chosen over a fruit box, a bottle, a
            // rock, a multi-slot block or a plain block, in that order.
            if (cell.blockColor >= 0)
            {
                var colorBlock = PlaceItem<ColorBlock>(Constants.COLOR_BLOCK, s);
                colorBlock.color = cell.blockColor;
                block = colorBlock;
            }
            else if (cell.isFruitBox)
            {
                var box = PlaceItem<Fruitbox>(Constants.FRUITBOX, s);
                // With no fixed fruit the box gets a random berry id.
                box.id = cell.fruit >= 0 ? cell.fruit : ChipSet.GetRandomBerryId();
                box.level = Constants.FRUITBOX_MAX_LEVEL;
                block = box;
            }
            else if (cell.ladyBug > 0)
            {
                block = PlaceItem<Bottle>(Constants.BOTTLE, s);
                block.level = cell.ladyBug;
            }
            else if (cell.rock)
                block = PlaceItem<Stone>(Constants.STONE, s);
            else if (cell.width > 0 || cell.height > 0)
            {
                var multi = PlaceItem<MultiBlock>(Constants.MULTY_SLOT_BLOCK, s);
                // A multi-slot block spans at least one cell each way; width 3 and height 0 gives
                // a 3 by 1 block.
                multi.width = Mathf.Max(1, cell.width);
                multi.height = Mathf.Max(1, cell.height);
                block = multi;
            }
            else if (cell.block > 0 || cell.blockFull)
                block = PlaceItem<Block>(Constants.BLOCK, s);
            if (block)
            {
                // Fruit boxes and bottles keep the level set above; every other block takes
                // cell.block with a floor of 1, so a blockFull cell with block 0 gets level 1.
                if (!(block is Fruitbox) && !(block is Bottle))
                    block.level = Mathf.Max(1, cell.block);
                field.blocks[x, y] = block.level;
                s.SetBlock(block);
                block.Initialize();
            }

            // yogurt is stored from 1 upward; yogurt 2 gives honey with lock power 1.
            if (cell.yogurt > 0)
                GetNewHoney(x, y, pos, false).SetLockPower(cell.yogurt - 1);
            if (cell.isColletor)
                s.collector = PlaceItem<Collector>(Constants.COLLECTOR, s);
            if (cell.water)
            {
                var water = ContentAssistant.main.GetItem<Water>(Constants.WATER);
                water.transform.SetParent(s.transform, false);
                water.slot = s;
                // Water is only stored here; its Initialize runs in CreateField after every cell
                // is filled, so each water can see its neighbours.
                _waters[x, y] = water;
            }
            if (cell.lizardBirth || cell.lizardExtBirth)
            {
                var hole = PlaceItem<LizardHole>(Constants.LIZARD_HOLE, s);
                hole.plus = cell.lizardExtBirth;
                // The hole uses the same 1-based lizard colour as the lizard chip above, shifted
                // to 0-based.
                hole.color = cell.lizardColor - 1;
                hole.Initialize();
            }
            if (cell.rabbitHole != 0)
            {
                s.portal = PlaceItem<Portal>(Constants.PORTAL, s);
                // The sign of the id marks the side of a pair; CreatePortals joins ids n and -n.
                s.portal.id = cell.rabbitHole;
            }
        }

        /// <summary>
        /// A start colour from the level's fruits that makes no line of three with the chips
        /// already placed to the left and below.
        /// </summary>
        int StartColor(int x, int y)
        {
            // Only the left two and lower two cells are checked, because cells above and to the
            // right are filled later in the build order.
            int id = ChipSet.GetRandomBerryId();
            // Up to 20 redraws; if all fail, the last id is used even if it makes a line.
            for (int i = 0; i < 20; i++)
            {
                // For example, with berry 3 at (x-1, y) and (x-2, y), drawing 3 fails the first
                // test and a new id is drawn.
                if (!(SameId(x - 1, y, id) && SameId(x - 2, y, id)) && !(SameId(x, y - 1, id) && SameId(x, y - 2, id)))
                    break;
                id = ChipSet.GetRandomBerryId();
            }
            return id;
        }

        bool SameId(int x, int y, int id)
        {
            // A missing slot or a slot without a chip never counts as the same colour.
            var s = GetSlot(x, y);
            return s && s.GetChip() && s.GetChip().id == id;
        }

        /// <summary>
        /// The item is parented to root at the slot's position and its slot field set; attaching it
        /// to the slot is left to the caller.
        /// </summary>
        T PlaceItem<T>(string key, Slot s) where T : Immovable
        {
            var item = ContentAssistant.main.GetItem<T>(key);
            item.transform.SetParent(root, false);
            item.transform.position = s.transform.position;
            item.slot = s;
            return item;
        }

        Chip PlaceChip(ChipBehaviour behaviour, Slot s)
        {
            return Place(behaviour, s.x, s.y, s.transform.position, false);
        }

        /// <summary>
        /// Puts a chip on the board at pos; unless loose it is given to slot (x, y) at once and
        /// moves there by itself.
        /// </summary>
        Chip Place(ChipBehaviour behaviour, int x, int y, Vector3 pos, bool loose)
        {
            // The chip is always spawned under root at pos, which may differ from the slot
            // position so it can move into place.
            behaviour.Spawn(root, pos);
            var chip = behaviour.GetChip();
            // With no slot at (x, y) the chip is still spawned but stays unattached, with no
            // error.
            if (!loose)
            {
                var s = GetSlot(x, y);
                if (s)
                    s.SetChip(chip);
            }
            return chip;
        }

        /// <summary>
        /// ice: power of a shell put on the chip; rope: power of a lock put on its slot.
        /// </summary>
        void AddLocks(Chip chip, int ice, int rope, bool loose)
        {
            // The shell goes on the chip, so it comes with the chip wherever it moves.
            if (ice > 0)
            {
                var shell = ContentAssistant.main.GetItem<Shell>(Constants.ICE);
                shell.SetPower(ice);
                shell.SetChip(chip);
                chip.shell = shell;
            }
            // A loose chip, or one whose slot did not take it, has no parentSlot, so it cannot get
            // a rope lock.
            var s = chip.parentSlot ? chip.parentSlot.slot : null;
            if (rope > 0 && !loose && s)
            {
                var lockItem = ContentAssistant.main.GetItem<Lock>(Constants.LOCK);
                lockItem.transform.SetParent(root, false);
                lockItem.transform.position = s.transform.position;
                lockItem.slot = s;
                lockItem.power = rope;
                // The rope lock belongs to the slot, not the chip, and its power is recorded in
                // field.lockchip.
                field.lockchip[s.x, s.y] = rope;
                s.SetLock(lockItem);
                lockItem.Initialize();
            }
        }

        void CreateWalls(Match3Level.FieldData fd)
        {
            // Keys are (x, y, 1 for horizontal or 0 for vertical), so the same wall named from
            // both sides is built once.
            var made = new HashSet<Vector3>();
            foreach (var s in allSlots.ToArray())
            {
                var cell = fd.GetCell(s.x, s.y);
                // Each border is mapped to the lower or left cell of its pair: borderDown on (2,
                // 4) and borderUpper on (2, 3) both give the key (2, 3, 1).
                if (cell.borderUpper) AddWall(s.x, s.y, true, made);
                if (cell.borderDown) AddWall(s.x, s.y - 1, true, made);
                if (cell.borderRight) AddWall(s.x, s.y, false, made);
                if (cell.borderLeft) AddWall(s.x - 1, s.y, false, made);
            }
        }

        /// <summary>
        /// h: between (x, y) and (x, y + 1); otherwise between (x, y) and (x + 1, y).
        /// </summary>
        void AddWall(int x, int y, bool h, HashSet<Vector3> made)
        {
            // No wall is made at the board edge or next to a missing cell, since both slots must
            // exist, nor twice for the same key.
            if (!GetSlot(x, y) || !(h ? GetSlot(x, y + 1) : GetSlot(x + 1, y)) || !made.Add(new Vector3(x, y, h ? 1 : 0)))
                return;
            var wall = ContentAssistant.main.GetItem<Wall>(Constants.WALL);
            wall.transform.SetParent(root, false);
            // The wall sits midway between the centres of its two slots.
            wall.transform.position = (GetSlot(x, y).transform.position + (h ? GetSlot(x, y + 1) : GetSlot(x + 1, y)).transform.position) * 0.5f;
            wall.h = h;
            wall.x = x;
            wall.y = y;
            wall.Initialize();
        }

        /// <summary>
        /// Cells with the same streamNum form one closed chain in streamLen order; the streamCel
        /// cell (else the first) is the Main tile that drives it.
        /// </summary>
        void CreateTransporters(Match3Level.FieldData fd)
        {
            // Sorted by streamNum, so chains are linked and initialised in ascending chain number.
            var chains = new SortedDictionary<int, List<KeyValuePair<int, Transporter>>>();
            foreach (var s in allSlots)
            {
                var cell = fd.GetCell(s.x, s.y);
                if (cell.streamNum <= 0)
                    continue;
                var t = PlaceItem<Transporter>(Constants.TRANSPORTER, s);
                t.TransportId = cell.streamNum;
                t.Main = cell.streamCel;
                s.transporter = t;
                // Cells are grouped by chain number with their streamLenght as the position within
                // the chain.
                if (!chains.ContainsKey(cell.streamNum))
                    chains[cell.streamNum] = new List<KeyValuePair<int, Transporter>>();
                chains[cell.streamNum].Add(new KeyValuePair<int, Transporter>(cell.streamLenght, t));
            }
            foreach (var chain in chains.Values)
            {
                // Orders each chain by position so Next and Prev follow the level's sequence.
                chain.Sort((a, b) => a.Key.CompareTo(b.Key));
                // If no cell of the chain was marked streamCel, its first cell by position becomes
                // the Main tile.
                if (!chain.Exists(p => p.Value.Main))
                    chain[0].Value.Main = true;
                for (int i = 0; i < chain.Count; i++)
                {
                    // The chain is closed: with 3 tiles, tile 2's Next is tile 0 and tile 0's Prev
                    // is (0 + 3 - 1) % 3 = 2.
                    chain[i].Value.Next = chain[(i + 1) % chain.Count].Value;
                    chain[i].Value.Prev = chain[(i + chain.Count - 1) % chain.Count].Value;
                }
                // Tiles are initialised only after every link in their chain is set.
                foreach (var p in chain)
                    p.Value.Initialize();
            }
        }

        /// <summary>
        /// rabbitHole -n is the input of the pair whose output is n.
        /// </summary>
        void CreatePortals()
        {
            foreach (var s in allSlots)
            {
                if (!s.portal)
                    continue;
                // Each portal looks for the one with the negated id, so ids 2 and -2 find each
                // other and both ends get their link.
                var other = allSlots.Find(o => o.portal && o.portal.id == -s.portal.id);
                s.portal.Connected = other ? other.portal : null;
            }
            // Portals with no partner are left uninitialised.
            foreach (var s in allSlots)
                if (s.portal && s.portal.Connected)
                    s.portal.Initialize();
        }

        /// <summary>
        /// One photo lies under all photo_frag cells.
        /// </summary>
        void CreatePhoto(Match3Level.FieldData fd)
        {
            // Reads the photo flags FillCell wrote, so this must run after all cells are filled.
            var slots = allSlots.FindAll(s => field.photo[s.x, s.y] > 0);
            // Nothing is made without fragment cells or without a photo id in the level data.
            if (slots.Count == 0 || fd.photoFragment == null || string.IsNullOrEmpty(fd.photoFragment.photoId))
                return;
            var photo = ContentAssistant.main.GetItem<Photo>(Constants.PHOTO);
            photo.transform.SetParent(root, false);
            photo.PhotoId = fd.photoFragment.photoId;
            photo.Slots = slots;
            // The photo covers the bounding rectangle of its cells: cells (1, 2), (3, 2) and (2,
            // 4) give the rectangle (1, 2) to (3, 4).
            int minX = slots.Min(s => s.x), minY = slots.Min(s => s.y);
            int maxX = slots.Max(s => s.x), maxY = slots.Max(s => s.y);
            photo.SetRect(new Point(minX, minY), new Point(maxX, maxY));
            photo.SetOffset(fd.photoFragment.offsetX, fd.photoFragment.offsetY);
            photo.Initialize();
        }

        /// <summary>
        /// angle: 0 rolls up, 90 right, 180 down, 270 left.
        /// </summary>
        void CreateRollers(Match3Level.FieldData fd)
        {
            if (fd.rollerSettings == null)
                return;
            foreach (var r in fd.rollerSettings)
            {
                var s = GetSlot(r.xPos, r.yPos);
                // Rollers outside the board or on a missing cell are skipped.
                if (!s)
                    continue;
                // The roller takes the slot as its block, so the chip placed there during FillCell
                // is hidden.
                if (s.GetChip())
                    s.GetChip().HideChip();
                var roller = PlaceItem<Roller>(Constants.ROLLER, s);
                roller.color = r.color;
                // A charge of 0 or below becomes 1.
                roller.charge = Mathf.Max(1, r.charge);
                float rad = r.angle * Mathf.Deg2Rad;
                // With y pointing up, 90 degrees gives sin 1 and cos 0, so direction (1, 0);
                // rounding turns values like cos 90 = 0.0000000437 into exact 0.
                roller.directionX = Mathf.RoundToInt(Mathf.Sin(rad));
                roller.directionY = Mathf.RoundToInt(Mathf.Cos(rad));
                s.SetBlock(roller);
                roller.Initialize();
            }
        }

        void CreateColorBottles(Match3Level.FieldData fd)
        {
            if (fd.colorBottles == null)
                return;
            foreach (var data in fd.colorBottles)
            {
                var s = GetSlot(data.xPos, data.yPos);
                if (!s)
                    continue;
                if (s.GetChip())
                    s.GetChip().HideChip();
                var bottle = PlaceItem<ColorBottle>(Constants.COLOR_BOTTLE, s);
                s.SetBlock(bottle);
                // The plain Initialize runs first, then the one that applies the level's bottle
                // data.
                bottle.Initialize();
                bottle.Initialize(data);
            }
        }

        #endregion

        #region Queries

        public Slot GetSlot(int x, int y)
        {
            // Any coordinate outside the grid, or a grid cell with no slot, gives null.
            if (x < 0 || y < 0 || x >= _slots.GetLength(0) || y >= _slots.GetLength(1))
                return null;
            return _slots[x, y];
        }

        public Slot GetNearSlot(int x, int y, Side side)
        {
            // Sides not listed here give null.
            switch (side)
            {
                case Side.Top: return GetSlot(x, y + 1);
                case Side.Bottom: return GetSlot(x, y - 1);
                case Side.Left: return GetSlot(x - 1, y);
                case Side.Right: return GetSlot(x + 1, y);
                case Side.TopLeft: return GetSlot(x - 1, y + 1);
                case Side.TopRight: return GetSlot(x + 1, y + 1);
                case Side.BottomLeft: return GetSlot(x - 1, y - 1);
                case Side.BottomRight: return GetSlot(x + 1, y - 1);
            }
            return null;
        }

        /// <summary>
        /// The slot whose cell contains the world point, or null.
        /// </summary>
        internal Slot GetSlotAt(Vector3 point)
        {
            if (!root)
                return null;
            var local = root.InverseTransformPoint(point);
            // Inverts the placement in CreateSlot: with fieldWidth 9, local x -3.6 gives -3.6 + 4
            // = 0.4, which rounds to column 0.
            int x = Mathf.RoundToInt(local.x / CellSize + (fieldWidth - 1) * 0.5f);
            int y = Mathf.RoundToInt(local.y / CellSize + (fieldHeight - 1) * 0.5f);
            // Points off the grid or over a missing cell give null through GetSlot.
            return GetSlot(x, y);
        }

        /// <summary>
        /// A random slot that meets condition, one that also meets preferred when there is such.
        /// Either may be null.
        /// </summary>
        public Slot GetRandomSlot(Predicate<Slot> preferred, Predicate<Slot> condition)
        {
            // Destroyed slots are dropped; a null condition keeps every remaining slot.
            var list = allSlots.FindAll(s => s && (condition == null || condition(s)));
            if (preferred != null)
            {
                // The preferred subset replaces the list only when it is not empty, so preferred
                // never makes the result null by itself.
                var best = list.FindAll(preferred);
                if (best.Count > 0)
                    list = best;
            }
            // Random.Range with integers excludes the upper bound, so every index of the list can
            // be chosen.
            return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : null;
        }

        public Slot GetRandomSlotToReplaceChip(bool chipRequired, bool berryOnly = false)
        {
            // Picks uniformly among slots that pass CanReplaceChip; null when there are none.
            return GetRandomSlot(null, s => CanReplaceChip(s, chipRequired, berryOnly));
        }

        /// <summary>
        /// The slots at the (dx, dy) offsets of map from (x, y).
        /// </summary>
        public List<Slot> GetSlotsForMap(int x, int y, int[,] map)
        {
            var list = new List<Slot>();
            // Each row of map is one offset: map[i, 0] is dx and map[i, 1] is dy; offsets landing
            // off the board are dropped.
            for (int i = 0; i < map.GetLength(0); i++)
            {
                var s = GetSlot(x + map[i, 0], y + map[i, 1]);
                if (s)
                    list.Add(s);
            }
            return list;
        }

        /// <summary>
        /// The first of the eight slots around slot that meets condition.
        /// </summary>
        public Slot GetSlotAround(Slot slot, Predicate<Slot> condition)
        {
            // Checks in the order of Utils.allSides and stops at the first slot that passes.
            foreach (var side in Utils.allSides)
            {
                var s = slot.GetNearSlot(side);
                if (s && condition(s))
                    return s;
            }
            return null;
        }

        public void ApplySlotsAround(Slot slot, Action<Slot> action)
        {
            // Runs action for each existing neighbour among Utils.allSides; the board edge simply
            // gives fewer calls.
            foreach (var side in Utils.allSides)
            {
                var s = slot.GetNearSlot(side);
                if (s)
                    action(s);
            }
        }

        /// <summary>
        /// Whether one of the four direct neighbours meets condition.
        /// </summary>
        public bool IsAnyNearSlot(Slot slot, Predicate<Slot> condition)
        {
            // Only the sides in Utils.straightSides are checked.
            foreach (var side in Utils.straightSides)
            {
                var s = slot.GetNearSlot(side);
                if (s && condition(s))
                    return true;
            }
            return false;
        }

        public Water GetWater(int x, int y)
        {
            // Same bounds rule as GetSlot; cells without water give null.
            if (x < 0 || y < 0 || x >= _waters.GetLength(0) || y >= _waters.GetLength(1))
                return null;
            return _waters[x, y];
        }

        /// <summary>
        /// A slot is locked under honey, a rope, a block or a shelled chip; with checkChip a chip
        /// that may not be swapped locks it too.
        /// </summary>
        public bool IsSlotLocked(Slot slot, bool checkChip = true)
        {
            // A null slot counts as locked, so callers need no separate null check.
            if (!slot || slot.locked || slot.GetLock() || slot.GetBlock() || slot.GetHoney())
                return true;
            var chip = slot.GetChip();
            if (chip && chip.shell)
                return true;
            // Without checkChip, a chip that only has lockSwap does not lock the slot.
            return checkChip && chip && chip.lockSwap;
        }

        /// <summary>
        /// Whether the chip of slot may give way to a new one (a powerup, a jam, a star berry).
        /// chipRequired: there must be a chip; berryOnly: it must be a plain berry.
        /// </summary>
        public bool CanReplaceChip(Slot slot, bool chipRequired, bool berryOnly)
        {
            // Slots reserved for a delayed powerup are never offered for replacement.
            if (!slot || slot.waitChip || IsSlotLocked(slot) || _powerupSlots.Contains(slot))
                return false;
            var chip = slot.GetChip();
            // An empty slot passes only when no chip is required.
            if (!chip)
                return !chipRequired;
            // Chips that are busy or already powerups are never replaced.
            if (chip.lockReplace || chip.destroing || chip.matching || chip.move || chip.powerup != Chip.PowerupType.None)
                return false;
            // berryOnly compares the chipType string with Berry.
            return !berryOnly || chip.chipType == "Berry";
        }

        /// <summary>
        /// Whether a chip may be put into slot; replace: an existing chip may be replaced (see
        /// CanReplaceChip).
        /// </summary>
        public bool CanSetChip(Slot slot, bool replace, bool berryOnly)
        {
            // A slot without gravity never receives a new chip.
            if (!slot || !slot.gravity || slot.waitChip || IsSlotLocked(slot))
                return false;
            if (!slot.GetChip())
                return true;
            // An occupied slot takes a new chip only when replacing is allowed and the current
            // chip may be replaced.
            return replace && CanReplaceChip(slot, true, berryOnly);
        }

        /// <summary>
        /// Whether the chips of two neighbouring slots may change places; unless anyway, the swap
        /// must also make a match.
        /// </summary>
        public bool CanMakeSwap(int x1, int y1, int x2, int y2, bool anyway)
        {
            var a = GetSlot(x1, y1);
            var b = GetSlot(x2, y2);
            // Only orthogonal neighbours qualify: (1, 1) to (2, 2) gives distance 2 and is
            // refused.
            if (!a || !b || Mathf.Abs(x1 - x2) + Mathf.Abs(y1 - y2) != 1)
                return false;
            if (WallBetween(a, b) || !Swappable(a) || !Swappable(b))
                return false;
            // With anyway set, the match test in SessionAssistant is skipped.
            return anyway || SessionAssistant.main.HasSwapMatch(a, b);
        }

        /// <summary>
        /// Meant for orthogonal neighbours: it checks the wall on a's side that faces b.
        /// </summary>
        internal bool WallBetween(Slot a, Slot b)
        {
            if (b.y > a.y) return a.HasWall(Side.Top);
            if (b.y < a.y) return a.HasWall(Side.Bottom);
            if (b.x > a.x) return a.HasWall(Side.Right);
            return a.HasWall(Side.Left);
        }

        internal bool Swappable(Slot s)
        {
            // A slot swaps only when it is free, not locked, and holds a chip that is not locked,
            // destroying, matching or in a swap animation.
            if (s.waitChip || IsSlotLocked(s))
                return false;
            var chip = s.GetChip();
            return chip && !chip.lockSwap && !chip.destroing && !chip.matching && !chip.swappingAnim;
        }

        /// <summary>
        /// Whether a rainbow in slot would have a neighbour to be swapped with.
        /// </summary>
        public bool IsRainbowCanSwap(Slot slot)
        {
            foreach (var side in Utils.straightSides)
            {
                var s = slot.GetNearSlot(side);
                // Swappable guarantees a chip here; bonus chips do not count as swap partners for
                // a rainbow.
                if (s && !WallBetween(slot, s) && Swappable(s) && !s.GetChip().bonus)
                    return true;
            }
            return false;
        }

        #endregion

        #region Item cache

        /// <summary>
        /// Items are listed under their own type and each base type, so the Block list also holds
        /// stones, bottles and fruit boxes.
        /// </summary>
        public void CacheItem(MonoBehaviour item)
        {
            // Walks from the item's own type up to, but not including, MonoBehaviour; a Stone is
            // listed under Stone, Block and each further base type.
            for (var t = item.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var list = ForceCachedItemsList(t);
                // Caching an item twice leaves one entry per list.
                if (!list.Contains(item))
                    list.Add(item);
            }
        }

        public void RemoveCachedItem(MonoBehaviour item)
        {
            // Uses the same walk as CacheItem but never creates lists that do not exist.
            for (var t = item.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                List<MonoBehaviour> list;
                if (_cache.TryGetValue(t, out list))
                    list.Remove(item);
            }
        }

        public bool HasCachedItems(Type type)
        {
            List<MonoBehaviour> list;
            // Unlike GetCachedItems, this does not add an empty list for an unknown type.
            return _cache.TryGetValue(type, out list) && list.Count > 0;
        }

        /// <summary>
        /// The live list of type: it changes as items come and go.
        /// </summary>
        public List<MonoBehaviour> GetCachedItems(Type type)
        {
            // Creates the entry if needed, so callers always get a list that CacheItem will keep
            // filling.
            return ForceCachedItemsList(type);
        }

        public int GetCachedItemsCount(Type type)
        {
            List<MonoBehaviour> list;
            // An unknown type counts as 0 without creating an entry.
            return _cache.TryGetValue(type, out list) ? list.Count : 0;
        }

        public List<MonoBehaviour> ForceCachedItemsList(Type type)
        {
            List<MonoBehaviour> list;
            if (!_cache.TryGetValue(type, out list))
            {
                list = new List<MonoBehaviour>();
                _cache[type] = list;
            }
            return list;
        }

        #endregion

        #region Chips

        /// <summary>
        /// A chip for a ChipSet id: 0..5 berries, 6 nut, 9 bombcorn, 40..45 star berries.
        /// </summary>
        internal Chip GetNewChip(int x, int y, Vector3 pos, int id)
        {
            // The nut keeps the id it was asked for, set on its chip.
            if (id == (int)ChipType.Nut)
            {
                var nut = MonoSingleton<PoolManager>.Instance.Nut_Pool.GetObject();
                nut.GetChip().id = id;
                return Place(nut, x, y, pos, false);
            }
            // A bombcorn of a random berry colour.
            if (id == 9)
                return GetNewBombcorn(x, y, pos, ChipSet.GetRandomBerryId());
            // Star berry ids are the berry id plus 40: id 42 gives a star berry of colour 2.
            if (id >= 40 && id <= 40 + Constants.BERRY_MAX_ID)
                return GetNewBerryWithStar(x, y, pos, id - 40, 0, 0, false);
            // Any other id outside the berry range falls back to a random berry.
            if (id < 0 || id > Constants.BERRY_MAX_ID)
                id = ChipSet.GetRandomBerryId();
            return GetNewBerry(x, y, pos, id, 0, 0, false);
        }

        public Chip GetNewBerry(int x, int y, Vector3 pos, int id, int ice, int rope, bool loose)
        {
            // Berry_Pools is indexed by colour, so id must be a valid berry id.
            var berry = MonoSingleton<PoolManager>.Instance.Berry_Pools[id].GetObject();
            berry.GetChip().id = id;
            var chip = Place(berry, x, y, pos, loose);
            // Locks are added after placing, so a loose berry can get a shell but no rope lock.
            AddLocks(chip, ice, rope, loose);
            return chip;
        }

        public Chip GetNewBerryWithStar(int x, int y, Vector3 pos, int id, int ice, int rope, bool loose)
        {
            var berry = MonoSingleton<PoolManager>.Instance.BerryWS_Pools[id].GetObject();
            berry.GetChip().id = id;
            var chip = Place(berry, x, y, pos, loose);
            AddLocks(chip, ice, rope, loose);
            return chip;
        }

        /// <summary>
        /// The rainbow is loose: the caller puts it into a slot.
        /// </summary>
        public Chip GetNewRainbow(int x, int y, Vector3 pos)
        {
            var rainbow = MonoSingleton<PoolManager>.Instance.Rainbow_Pool.GetObject();
            // A rainbow has no berry colour, so it carries the out-of-range colour id.
            rainbow.GetChip().id = Constants.OUT_OF_RANGE_COLOR;
            // Placed loose: ReplaceRandomChipToRainbow passes it to SetChip itself.
            return Place(rainbow, x, y, pos, true);
        }

        public Chip GetNewJuice(int x, int y, Vector3 pos)
        {
            var juice = MonoSingleton<PoolManager>.Instance.Juice_Pool.GetObject();
            juice.GetChip().id = (int)ChipType.Jam;
            return Place(juice, x, y, pos, false);
        }

        public Chip GetNewLizard(int x, int y, Vector3 pos, int color)
        {
            // Lizard_Pools is indexed by colour, and the colour is also the chip id.
            var lizard = MonoSingleton<PoolManager>.Instance.Lizard_Pools[color].GetObject();
            lizard.GetChip().id = color;
            return Place(lizard, x, y, pos, false);
        }

        /// <summary>
        /// Covers slot (x, y) with honey; grow: it grows from nothing (honey spreading).
        /// </summary>
        public Honey GetNewHoney(int x, int y, Vector3 pos, bool grow)
        {
            // A slot must exist at (x, y), since the honey is attached to it straight away.
            var s = GetSlot(x, y);
            var honey = MonoSingleton<PoolManager>.Instance.Honey_Pool.GetObject().Spawn(root, pos);
            honey.slot = s;
            s.SetHoney(honey);
            honey.Initialize();
            // A growing honey starts at scale 0 and reaches full size over 0.3 seconds.
            if (grow)
                StartCoroutine(GrowRoutine(honey.transform, 0.3f));
            return honey;
        }

        IEnumerator GrowRoutine(Transform item, float duration)
        {
            var scale = item.localScale;
            // Scales up in proportion to elapsed time and stops early if the item is destroyed.
            for (float t = 0f; t < duration && item; t += Time.deltaTime)
            {
                item.localScale = scale * (t / duration);
                yield return null;
            }
            // Sets the exact scale at the end, since the last frame may stop short of it.
            if (item)
                item.localScale = scale;
        }

        /// <summary>
        /// Bombs by type 0..5, the index of their pool; types 0..3 have the collect ids 21..24, the mega
        /// bomb (4) and the depth bomb (5) the ids 26 and 27 their tutorials look for.
        /// </summary>
        internal Chip GetNewBomb(int x, int y, Vector3 pos, int type, bool loose)
        {
            var bomb = MonoSingleton<PoolManager>.Instance.Bomb_Pools[type].GetObject();
            // The radius is the type, capped at BOMB_MAX_RADIUS: type 2 gives radius 2 unless the
            // cap is lower.
            bomb.Radius = Mathf.Clamp(type, 0, Constants.BOMB_MAX_RADIUS);
            // Types 0 to 3 give ids 21 to 24; type 4 gives 26 and type 5 gives 27, skipping 25.
            bomb.GetChip().id = type <= 3 ? 21 + type : 22 + type;
            return Place(bomb, x, y, pos, loose);
        }

        Chip GetNewBombcorn(int x, int y, Vector3 pos, int color)
        {
            var corn = MonoSingleton<PoolManager>.Instance.Bombcorn_Pool.GetObject();
            corn.Id = color;
            // The colour is applied before the bombcorn is placed.
            corn.Initialize();
            return Place(corn, x, y, pos, false);
        }

        /// <summary>
        /// A bomb of type replaces the chip of a random slot that meets condition.
        /// </summary>
        public void ReplaceRandomChipToPowerup(int type, Predicate<Slot> condition)
        {
            var s = GetRandomSlot(null, condition);
            // Does nothing when no slot meets condition.
            if (!s)
                return;
            // The old chip is hidden first so the new bomb can take the slot.
            if (s.GetChip())
                s.GetChip().HideChip();
            GetNewBomb(s.x, s.y, s.transform.position, type, false);
        }

        public void ReplaceRandomChipToRainbow(Predicate<Slot> condition)
        {
            var s = GetRandomSlot(null, condition);
            if (!s)
                return;
            if (s.GetChip())
                s.GetChip().HideChip();
            s.SetChip(GetNewRainbow(s.x, s.y, s.transform.position));
        }

        /// <summary>
        /// After delay a bomb of type replaces what is in slot (x, y); the session counts as busy
        /// meanwhile and the slot is not chosen for another powerup.
        /// </summary>
        public void AddPowerupWithDelay(int x, int y, int type, float delay)
        {
            StartCoroutine(AddPowerupRoutine(x, y, type, delay));
        }

        IEnumerator AddPowerupRoutine(int x, int y, int type, float delay)
        {
            // No slot at (x, y) ends the routine before any reservation or counter change.
            var s = GetSlot(x, y);
            if (!s)
                yield break;
            // Reserves the slot and raises processing so the session waits for this powerup.
            _powerupSlots.Add(s);
            SessionAssistant.main.processing++;
            yield return new WaitForSeconds(delay);
            // Unity null check: a slot destroyed during the delay is skipped, but the cleanup
            // below still runs.
            if (s)
            {
                var old = s.GetChip();
                // A chip already being destroyed is not hidden again.
                if (old && !old.destroing)
                    old.HideChip();
                // If a chip is still in the slot, such as one still being destroyed, no bomb is
                // made.
                if (!s.GetChip())
                    GetNewBomb(x, y, s.transform.position, type, false);
            }
            // Releases the slot and lowers processing whether or not a bomb was made.
            _powerupSlots.Remove(s);
            SessionAssistant.main.processing--;
        }

        #endregion
    }
}
