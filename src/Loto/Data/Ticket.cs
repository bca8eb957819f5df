/*
 * Stores a fixed set of 36 loto tickets, each as 15 numbers in row order. Once, at class
 * initialization, it derives from them a 27-cell occupancy grid per ticket. Number n at index i
 * goes into cell (i/5)*9 + min(n/10, 8), so 1-9 fall in column 0 and both 80-89 and 90 fall in
 * column 8.
 */
using System;
using System.Linq;

namespace Loto.Data
{
    /// <summary>
    /// Russian lotto tickets: 3 rows of 9 cells with 5 numbers a row; column c holds numbers of its own tens
    /// (1-9, 10-19, ..., 80-90), growing downwards, and no column is empty.
    /// </summary>
    public static class Ticket
    {
        /// <summary>
        /// Rows per ticket; together with columns it sizes each grid at 27 cells.
        /// </summary>
        public const int rows = 3;
        /// <summary>
        /// Numbers per row: positions divides a number's index by this to find its row, so index 7
        /// lands in row 1.
        /// </summary>
        public const int numsPerRow = 5;
        /// <summary>
        /// Number of kegs in the draw; the tickets' numbers stay within 1 to 90.
        /// </summary>
        public const int KegCount = 90;

        /// <summary>
        /// Columns per row; columns - 1 is also the clamp that puts 90 into the last column
        /// alongside 80-89.
        /// </summary>
        private const int columns = 9;

        /// <summary>
        /// How many of the last drawn kegs a player may still mark.
        /// </summary>
        public static int historySize = 5;

        /// <summary>
        /// values[t]: the numbers of ticket t, row by row, left to right.
        /// </summary>
        public static int[][] values =
        {
            new[] { 2, 26, 30, 59, 80, 7, 11, 28, 43, 86, 8, 31, 60, 79, 89 },
            new[] { 12, 40, 51, 69, 85, 16, 25, 32, 46, 75, 9, 47, 58, 79, 89 },
            new[] { 1, 21, 63, 76, 81, 8, 15, 22, 52, 77, 27, 30, 43, 54, 79 },
            new[] { 12, 28, 56, 66, 76, 6, 15, 30, 47, 81, 9, 19, 39, 48, 86 },
            new[] { 13, 27, 32, 71, 82, 2, 36, 45, 66, 72, 7, 51, 67, 76, 90 },
            new[] { 3, 13, 20, 34, 43, 16, 44, 53, 74, 88, 9, 23, 58, 69, 75 },
            new[] { 5, 47, 67, 73, 84, 6, 18, 23, 34, 88, 8, 19, 48, 58, 78 },
            new[] { 20, 33, 43, 51, 77, 10, 38, 47, 78, 86, 1, 28, 48, 57, 66 },
            new[] { 2, 36, 41, 63, 71, 4, 17, 44, 50, 85, 9, 27, 47, 69, 72 },
            new[] { 14, 43, 61, 70, 81, 9, 27, 31, 74, 87, 17, 29, 38, 54, 77 },
            new[] { 1, 16, 23, 46, 52, 28, 30, 47, 70, 88, 29, 31, 59, 64, 77 },
            new[] { 11, 46, 54, 60, 86, 9, 24, 33, 47, 62, 13, 49, 56, 70, 87 },
            new[] { 2, 32, 40, 74, 81, 5, 10, 62, 78, 86, 8, 20, 43, 54, 90 },
            new[] { 7, 40, 54, 75, 81, 8, 12, 62, 77, 85, 27, 32, 63, 79, 89 },
            new[] { 4, 11, 45, 72, 83, 14, 34, 54, 63, 73, 18, 24, 39, 59, 77 },
            new[] { 10, 20, 39, 40, 72, 3, 43, 55, 65, 74, 6, 13, 24, 56, 81 },
            new[] { 3, 34, 40, 65, 80, 6, 14, 39, 69, 76, 7, 26, 46, 54, 86 },
            new[] { 30, 51, 65, 78, 82, 8, 12, 32, 69, 85, 19, 20, 38, 46, 90 },
            new[] { 15, 40, 55, 61, 77, 16, 32, 43, 66, 88, 3, 21, 33, 48, 79 },
            new[] { 13, 27, 47, 61, 81, 29, 32, 51, 62, 85, 8, 17, 56, 75, 86 },
            new[] { 1, 10, 51, 73, 89, 20, 35, 44, 55, 76, 4, 19, 39, 58, 68 },
            new[] { 7, 31, 40, 70, 86, 8, 12, 28, 34, 57, 9, 19, 39, 68, 76 },
            new[] { 3, 39, 43, 57, 78, 13, 25, 46, 58, 80, 4, 15, 26, 67, 90 },
            new[] { 12, 20, 30, 40, 60, 15, 42, 51, 61, 73, 3, 49, 65, 78, 90 },
            new[] { 14, 23, 53, 60, 86, 5, 16, 31, 44, 56, 19, 39, 57, 70, 90 },
            new[] { 2, 29, 32, 52, 73, 11, 43, 55, 62, 82, 5, 14, 57, 76, 88 },
            new[] { 10, 32, 43, 62, 80, 3, 17, 37, 57, 82, 19, 27, 39, 78, 89 },
            new[] { 15, 25, 34, 45, 53, 26, 38, 61, 73, 85, 5, 27, 48, 67, 75 },
            new[] { 11, 22, 46, 69, 74, 3, 26, 47, 75, 80, 15, 37, 54, 78, 89 },
            new[] { 1, 14, 40, 52, 62, 15, 32, 49, 54, 64, 24, 36, 69, 78, 90 },
            new[] { 5, 25, 37, 43, 71, 9, 48, 63, 72, 85, 18, 38, 49, 53, 74 },
            new[] { 14, 40, 50, 63, 73, 1, 28, 39, 74, 84, 6, 15, 51, 67, 79 },
            new[] { 10, 37, 40, 51, 80, 18, 20, 62, 75, 83, 6, 19, 24, 38, 84 },
            new[] { 2, 15, 55, 70, 87, 3, 23, 31, 42, 88, 8, 27, 35, 63, 72 },
            new[] { 15, 23, 31, 54, 70, 4, 16, 24, 46, 82, 5, 28, 66, 72, 84 },
            new[] { 6, 20, 47, 50, 71, 7, 31, 49, 52, 60, 19, 24, 58, 73, 83 },
        };

        /// <summary>
        /// valuesPosition[t]: the 27 cells of ticket t, row by row; 1 where a number stands, 0 where the cell is empty.
        /// </summary>
        public static int[][] valuesPosition = values.Select(positions).ToArray();

        /// <summary>
        /// Maps one ticket's numbers onto its grid. The numbers in each row must fall in different
        /// tens, counting 90 with the 80s. Two numbers in the same ten would set the same cell and
        /// leave that row with four marks instead of five. valuesPosition is built from values in
        /// field order, so values must stay declared above it; otherwise Select would get null.
        /// </summary>
        private static int[] positions(int[] numbers)
        {
            var cells = new int[rows * columns];
            // Example from ticket 0: 86 at index 9 is in row 9/5 = 1 and column 8, so cell 1*9 + 8
            // = 17 is set. A 90 would give 90/10 = 9, clamped to 8.
            for (int i = 0; i < numbers.Length; i++)
                cells[i / numsPerRow * columns + Math.Min(numbers[i] / 10, columns - 1)] = 1;
            return cells;
        }
    }
}
