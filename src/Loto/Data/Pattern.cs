namespace Loto.Data
{
    /// <summary>
    /// The winning patterns: the cell indexes (into a ticket's values) of each row.
    /// </summary>
    public static class Pattern
    {
        public static int[][] values =
        {
            new[] { 0, 1, 2, 3, 4 },
            new[] { 5, 6, 7, 8, 9 },
            new[] { 10, 11, 12, 13, 14 },
        };
    }
}
