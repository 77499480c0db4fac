namespace Match3Engine
{
    /// <summary>
    /// Map of the board in cells, indexed [x, y] with y = 0 the bottom row: which cells have a slot
    /// and the level of what lies on them. The pieces keep these values in step as they break.
    /// </summary>
    public class Field
    {
        public int width;
        public int height;

        public bool[,] slots;
        public int[,] blocks;
        public int[,] jellies;
        public int[,] photo;
        public int[,] honey;
        public int[,] lockchip;

        public Field(int width, int height)
        {
            this.width = width;
            this.height = height;
            slots = new bool[width, height];
            blocks = new int[width, height];
            jellies = new int[width, height];
            photo = new int[width, height];
            honey = new int[width, height];
            lockchip = new int[width, height];
        }
    }
}
