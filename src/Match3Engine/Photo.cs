/*
 * A photo spans a list of slots and draws one sprite grid over them. Before Initialize, SetRect
 * must supply the minimum slot point and SetOffset a cell shift. Each slot maps to grid cell slot
 * minus minimum plus offset. Cells inside the grid are switched on and any other cell is logged.
 * After the mesh is built, the photo sits at the average slot position under the first slot, and
 * the grid is aligned to that slot's cell. Crush explodes every slot and clears the photo grid,
 * with an optional destroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Photo : MonoBehaviour
    {
        public string PhotoId;

        public SpriteGridMesh SpriteGrid; 

        public List<Slot> Slots;

        private int _offsetX, _offsetY;

        private Point _minSlotPoint;
        private Point _maxSlotPoint;

        private void Awake()
        {
	        FieldAssistant.main.CacheItem(this);
        }

	    private void OnDestroy()
	    {
		    FieldAssistant.main.RemoveCachedItem(this);
	    }

	    public void Initialize()
        {
            int gW = SpriteGrid.CellMap.GetLength(0);
            int gH = SpriteGrid.CellMap.GetLength(1);
            foreach (Slot slot in Slots)
            {
                // Example: with minimum point (3,5) and offset (1,0), the slot at (4,7) maps to
                // cell (2,2).
                int x = slot.x - _minSlotPoint.X + _offsetX;
                int y = slot.y - _minSlotPoint.Y + _offsetY;

                // Only the upper grid bounds are compared before the cell is set.
                if (gW > x && gH > y)
                {
                    SpriteGrid.CellMap[x, y] = true;
                }
                else
                {
	                AppUtils.LogToUnityServerWithLevel(string.Format("[Photo.Initialize] Out of range! cell:{0}x{1} map:{2}x{3}", x, y, gW, gH));
                }
            }

            // The mesh is built only after every in-range cell is flagged.
            SpriteGrid.CreateMesh();

            // Slots must not be empty: both Slots[0] and the division by Count below need at least
            // one slot.
            var startSlot = Slots[0];

            // The offset of the first slot's cell within the grid places the grid's origin
            // relative to that slot.
            var offset = SpriteGrid.GetOffsetInUnits(startSlot.x - _minSlotPoint.X + _offsetX, startSlot.y - _minSlotPoint.Y + _offsetY);

            var pos = startSlot.transform.position + new Vector3(offset.x, offset.y, 0);
            Vector3 center = Vector3.zero;
            foreach (Slot slot in Slots)
            {
                center += slot.transform.position;
            }
            // The average of all slot positions becomes the photo's own position.
            center = center / Slots.Count;
            transform.position = center;

            // SetParent keeps the world position by default, so the centre just set is preserved.
            transform.SetParent(startSlot.transform);
            // The grid itself sits at the first slot's position plus its cell offset, apart from
            // the centred parent.
            SpriteGrid.transform.position = pos;
        }

        public void SetOffset(int x, int y)
        {
            _offsetX = x;
            _offsetY = y;
        }

        public void SetSprite(Sprite sprite)
        {
            SpriteGrid.SetSprite(sprite);
        }

        public void SetRect(Point min, Point max)
        {
            _minSlotPoint = min;
            _maxSlotPoint = max;
        }

        public void Crush(bool destroy)
        {
	        var field = FieldAssistant.main.field;

	        try
	        {
		        // An exception from any slot stops this loop, and the slots after it are neither
		        // exploded nor cleared.
		        foreach (Slot slot in Slots)
		        {
			        slot.ProcessExplode();
			        field.photo[slot.x, slot.y] = 0;
		        }
	        }
	        catch (System.Exception)
	        {
		        // The exception is swallowed; the handler only logs slots that lie outside the
		        // photo grid's dimensions.
		        int width = field.photo.GetLength(0);
		        int height = field.photo.GetLength(1);
		        foreach (Slot slot in Slots)
		        {
			        if (slot.x >= width || slot.y >= height)
			        {
				        AppUtils.LogToUnityServerWithLevel(string.Format(
					        "[Photo.Crush] Out of field slot: {0}x{1} fieldSize:{2}x{3}",
					        slot.x, slot.y, width, height));
			        }
		        }
	        }

            // Destroy happens even if the loop above failed part way.
            if (destroy)
            {
	            Destroy(gameObject);
            }
        }
    }
}
