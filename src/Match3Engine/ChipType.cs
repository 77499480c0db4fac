namespace Match3Engine
{
    /// <summary>
    /// Chip kinds by their collect (goal) id; the values are the ids the level files and goals use.
    /// </summary>
    public enum ChipType
    {
        Cherry = 0,
        Apple = 1,
        Bilberry = 2,
        Lemon = 3,
        Grape = 4,
        Raspberry = 5,
        Nut = 6,
        Jam = 8,
        PhotoFrag = 11,
        Ground = 12,
        Ladybug = 13,
        Lizard = 15,
        ColorBlock = 17
    }
}
