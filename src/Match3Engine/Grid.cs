/*
 * Stores a fixed-size two-dimensional grid of cells in one flat row-major array, with copy helpers
 * that walk any IGrid column by column. Reads outside the bounds return the empty value given at
 * construction rather than failing, while writes and the Fill methods go straight to the array.
 * Point indexing forwards to the x, y indexer, and enumeration yields cells in array order, row by
 * row from y = 0.
 */
namespace Match3Engine
{
	using System.Collections;
	using System.Collections.Generic;
	using System;

	public interface IGrid<T> : IEnumerable<T>
    {
        T this[Point point] { get; set; }
        T this[int x, int y] { get; set; }
        int Width { get; }
        int Height { get; }
    }

    public static class GridUtils
    {    
        /// <summary>
        /// Copies all elements from the source grid to destination grid.
        /// </summary>
        public static void CopyTo<TCell>(this IGrid<TCell> source, IGrid<TCell> destination)
        {
            // The loops run over the source's size, so the destination must be at least as wide
            // and as tall.
            for(var i = 0; i < source.Width; ++i)
                for(var j = 0; j < source.Height; ++j)
                    destination[i,j] = source[i,j];
        }
        
        /// <summary>
        /// Copies all elements from the source grid to destination grid using delegate that creates a copy of the given object.
        /// </summary>
        public static void CopyTo<TCell>(this IGrid<TCell> source, IGrid<TCell> destination, Func<TCell,TCell> copyFunc)
        {
            for(var i = 0; i < source.Width; ++i)
                for(var j = 0; j < source.Height; ++j)
					destination[i,j] = copyFunc(source[i,j]);
        }
    }

    public class Grid<TCell> : IGrid<TCell>
	{
		private readonly TCell[] _data;
		private readonly TCell _empty;

		public Grid(int width, int height, TCell empty = default(TCell))
		{
			_empty = empty;
			Width = width;
			Height = height;

			_data = new TCell[width * height];
		}
		
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public int Width { get; private set; }

		public int Height { get; private set; }

		public TCell this[Point point]
		{
			get { return this[point.X, point.Y]; }
			set { this[point.X, point.Y] = value;}
		}

		public TCell this[int x, int y] 
		{ 
			get 
			{
				
				// Out-of-range reads yield the empty value instead of throwing.
				if (x < 0 || x >= Width || y < 0 || y >= Height)
					return _empty;
				
				var arrayIndex = GetArrayIndex(x,y);
				if (arrayIndex < 0 ||arrayIndex > _data.Length - 1)
					return _empty;
					
				return _data[arrayIndex];
			}
			
			set { _data[GetArrayIndex(x,y)] = value;}
		}

		public void Fill(TCell cell)
		{
			for (var i = 0; i < _data.Length; ++i)
				_data[i] = cell;
		}
		
		public void Fill(Func<TCell> createCell)
		{
			for (var i = 0; i < _data.Length; ++i)
				_data[i] = createCell();
		}

		public void Fill(IEnumerable<TCell> enumerable)
		{
			// Items are written from index 0 in row-major order; cells past the end of a shorter
			// sequence keep their previous values.
			var i = 0;
			foreach (var item in enumerable)
			{
				_data[i] = item;
				i++;
			}
		}

		public void Foreach(Action<TCell> action)
		{
			foreach (var item in _data)
				action(item);
		}

		public IEnumerator<TCell> GetEnumerator()
		{
			for (var i = 0; i < _data.Length; ++ i)
				yield return _data[i];
		}

		public bool IsOutOfBounds(int x, int y)
		{
			return 
				x < 0 || 
				x >= Width || 
				y < 0 || 
				y >= Height;
		}

		public bool IsOutOfBounds(Point point)
		{
			return IsOutOfBounds(point.X, point.Y);
		}

		private int GetArrayIndex(int x, int y)
		{
			// Row-major layout: with Width 5, cell (2, 3) maps to 2 + 5 * 3 = 17.
			var arrayIndex = x + Width * y;
			return arrayIndex;
		}
	}
}
