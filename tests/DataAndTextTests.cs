/*
 * Checks the game's static tables and its text lookup without playing. Every entry of
 * Loto.Data.Ticket must form a valid 90-number lotto card, with the values laid into the flagged
 * grid positions row by row. Each row, once all its numbers are checked, must be recognised by a
 * row pattern. TextManager must resolve starred keys, translate the text components it finds in
 * the scene, and put the keys back. The TextManager collection turns parallel runs off, so tests
 * sharing the static language state run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using Loto.Data;
using Loto.Protocols;
using UnityEngine;
using Xunit;

namespace Loto.Tests
{
    // The game's tables and its texts: valid lotto tickets whose rows the row patterns find, and the language switch.
    [CollectionDefinition("TextManager", DisableParallelization = true)]
    public class TextManagerCollection
    {
    }

    public class TicketTableTests
    {
        [Fact]
        public void EveryTicketIsAValidLottoTicket()
        {
            Assert.True(Loto.Data.Ticket.values.Length >= 24, "six players with four tickets each need 24 tickets");
            Assert.Equal(Loto.Data.Ticket.values.Length, Loto.Data.Ticket.valuesPosition.Length);
            // Tickets are compared by their value lists joined with commas, so no two tickets may
            // hold the same numbers in the same order.
            Assert.Equal(Loto.Data.Ticket.values.Length, Loto.Data.Ticket.values.Select(v => string.Join(",", v)).Distinct().Count());
            for (int t = 0; t < Loto.Data.Ticket.values.Length; t++)
            {
                // values lists the numbers in reading order, numsPerRow per row. valuesPosition is
                // a rows × 9 grid read row-major, where a nonzero entry marks a filled cell, so
                // entry i sits at row i / 9, column i % 9.
                int[] values = Loto.Data.Ticket.values[t], positions = Loto.Data.Ticket.valuesPosition[t];
                Assert.Equal(Loto.Data.Ticket.rows * Loto.Data.Ticket.numsPerRow, values.Length);
                Assert.Equal(Loto.Data.Ticket.rows * 9, positions.Length);
                Assert.Equal(values.Length, values.Distinct().Count());
                var cells = new int[Loto.Data.Ticket.rows, 9];
                int counter = 0;
                for (int i = 0; i < positions.Length; i++)
                {
                    if (positions[i] == 0)
                        continue;
                    // counter walks values in step with the filled cells: the n-th filled cell
                    // takes the n-th value and must lie in row n / numsPerRow.
                    int value = values[counter], row = i / 9, column = i % 9;
                    Assert.Equal(row, counter++ / Loto.Data.Ticket.numsPerRow);
                    // Column c holds c*10 to c*10+9, except that column 0 starts at 1 and column 8
                    // runs to 90. Column 3, for example, allows 30-39, column 0 allows 1-9, and
                    // column 8 allows 80-90.
                    Assert.InRange(value, Math.Max(1, column * 10), column == 8 ? 90 : column * 10 + 9);
                    cells[row, column] = value;
                }
                for (int column = 0; column < 9; column++)
                {
                    // Zeros are empty cells and are skipped. Every column must hold at least one
                    // number, and down a column the numbers must rise from top to bottom.
                    var down = Enumerable.Range(0, Loto.Data.Ticket.rows).Select(r => cells[r, column]).Where(v => v > 0).ToArray();
                    Assert.NotEmpty(down);
                    Assert.Equal(down.OrderBy(v => v), down);
                }
            }
        }

        [Fact]
        public void EachMarkedRowIsFoundByItsPattern()
        {
            for (int t = 0; t < Loto.Data.Ticket.values.Length; t++)
            {
                var ticket = new GameProtocol.Ticket(t, 0, Loto.Data.Ticket.values[t]);
                for (int row = 0; row < Loto.Data.Ticket.rows; row++)
                {
                    // Before a row is complete, no new pattern may be found. Checking the row's
                    // numsPerRow cells, indexed by position in values, makes TrySetPattern find
                    // one.
                    Assert.False(ticket.TrySetPattern(Pattern.values));
                    for (int cell = row * Loto.Data.Ticket.numsPerRow; cell < (row + 1) * Loto.Data.Ticket.numsPerRow; cell++)
                        Assert.True(ticket.Check(cell, row, GameProtocol.CheckType.Simple));
                    Assert.True(ticket.TrySetPattern(Pattern.values));
                    // Patterns accumulate, one per completed row, and the newest must cover only
                    // cells of this row.
                    Assert.Equal(row + 1, ticket.patterns.Length);
                    Assert.True(Pattern.values[ticket.patterns[row]].All(c => c / Loto.Data.Ticket.numsPerRow == row));
                }
            }
        }
    }

    [Collection("TextManager")]
    public class TextManagerTests
    {
        [Fact]
        public void LooksUpKeysAndSwitchesTheTextsOnScreen()
        {
            // A new temporary data folder, so the language choice this test saves starts from
            // nothing.
            Engine.DataFolder = Directory.CreateTempSubdirectory("loto").FullName;
            TextManager.LoadLanguage("Russian");
            Assert.Equal("ru", TextManager.GetLanguageISO());
            // A leading star marks a key. *Exit is looked up, *42 has no entry and comes back
            // without its star, and text without a star is returned unchanged.
            Assert.Equal("Выход", TextManager.GetString("*Exit"));
            Assert.Equal("42", TextManager.GetString("*42"));
            Assert.Equal("plain", TextManager.GetString("plain"));

            // Both text kinds, TextMesh and UI Text, are created here and found by the translate
            // pass on its own. The unstarred 120 must come through every pass unchanged.
            var mesh = new GameObject("exit_t").AddComponent<TextMesh>();
            mesh.text = "*Exit";
            var label = new GameObject("cancel_t").AddComponent<UnityEngine.UI.Text>();
            label.text = "*Cancel";
            var fixedText = new GameObject("score_t").AddComponent<TextMesh>();
            fixedText.text = "120";

            TextManager.TranslateAllFoundTexts();
            Assert.Equal("Выход", mesh.text);
            Assert.Equal("Отмена", label.text);

            // Putting the keys back first lets the English pass start from *Exit again, rather
            // than from the Russian text.
            TextManager.DetranslateAllFoundTexts();
            TextManager.LoadLanguage("English");
            TextManager.TranslateAllFoundTexts();
            Assert.Equal("Exit", mesh.text);
            Assert.Equal("Cancel", label.text);
            Assert.Equal("120", fixedText.text);
            Assert.Equal("en", TextManager.GetLanguageISO());
            // LoadLanguage stores the chosen language under the language pref.
            Assert.Equal("English", PlayerPrefs.GetString("language"));

            TextManager.DetranslateAllFoundTexts();
            Assert.Equal("*Exit", mesh.text);
            Assert.Equal("*Cancel", label.text);
            // Russian again, and the three objects removed, so the shared text state is left as
            // the test found it.
            TextManager.LoadLanguage("Russian");
            foreach (var o in new Component[] { mesh, label, fixedText })
                UnityEngine.Object.DestroyImmediate(o.gameObject);
        }
    }
}
