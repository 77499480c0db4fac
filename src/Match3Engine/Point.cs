/*
 * Integer grid coordinate with value equality, vector addition and subtraction, and unit direction
 * constants in which up is positive Y. The nested comparer applies the same equality and hash as
 * the struct itself, for hashed collections that take an IEqualityComparer.
 */
using System.Collections.Generic;

namespace Match3Engine
{
    public struct Point
    {
        private sealed class XYEqualityComparer : IEqualityComparer<Point>
        {
            public bool Equals(Point x, Point y)
            {
                return x.X == y.X && x.Y == y.Y;
            }

            public int GetHashCode(Point obj)
            {
                unchecked
                {
                    // This is the same formula as GetHashCode, so the two always agree for any
                    // point.
                    return obj.X * 397 ^ obj.Y;
                }
            }
        }

        public int X { get; set; }
        public int Y { get; set; }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(Point other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(null, obj)) return false;
            // A boxed Point is unboxed and compared by X and Y; any other type is unequal.
            return obj is Point && Equals((Point) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked multiplication wraps on overflow rather than throwing; for (1, 2) the
                // hash is 397 ^ 2 = 399.
                return (X*397) ^ Y;
            }
        }

        public override string ToString()
        {
            // Prints as "[3, -1]" for X 3 and Y -1.
            return "[" + X + ", " + Y + "]";
        }

		public static Point zero = new Point(0, 0);
		public static Point right = new Point(1, 0);
		public static Point left = new Point(-1, 0);
		public static Point up = new Point(0, 1);
		public static Point down = new Point(0, -1);

		private static readonly IEqualityComparer<Point> XYComparerInstance = new XYEqualityComparer();
		public static IEqualityComparer<Point> XYComparer { get { return XYComparerInstance; } }

        public static Point operator +(Point p1, Point p2)
        {
            return new Point(p1.X + p2.X, p1.Y + p2.Y);
        }

        public static Point operator -(Point p1, Point p2)
        {
            return new Point(p1.X - p2.X, p1.Y - p2.Y);
        }

        public static bool operator ==(Point p1, Point p2)
        {
            return p1.X == p2.X && p1.Y == p2.Y;
        }

        public static bool operator !=(Point p1, Point p2)
        {
            return p1.X != p2.X || p1.Y != p2.Y;
        }
    }
}
