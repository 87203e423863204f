/*
 * Splits text into rows of cells in one pass over the characters. A quoted flag decides what each
 * character means, and the cell's text builds up in a shared StringBuilder. EndCell finishes a
 * cell, and EndRow finishes a row. Rows are only added, never changed afterwards.
 */
using System.Collections.Generic;
using System.Text;

namespace CSV
{
    /// <summary>
    /// Reads comma-separated text into rows of cells. Quoted cells may hold commas, line breaks and
    /// doubled quotes. Empty lines are skipped.
    /// </summary>
    public static class CsvParser
    {
        /// <param name="trim">Trims the white space round each unquoted cell.</param>
        /// <param name="expectedColumns">How many cells a row is expected to hold (room reserved).</param>
        public static string[][] ParseString(string text, bool trim, int expectedColumns)
        {
            List<string[]> rows = new List<string[]>();
            List<string> row = new List<string>(expectedColumns);
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            // Set for the whole cell once any quote opens in it, so quoted spaces survive
            // trimming.
            bool wasQuoted = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote gives one quote and skips the second. With
                    // trim, `"x,""y"""` gives the cell `x,"y"`.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else if (c == '"')
                        quoted = false;
                    else
                        cell.Append(c);
                }
                else if (c == '"')
                {
                    // A quote in the middle of a cell also opens quoting, and the text before it
                    // is kept: `ab"c,d"e` gives `abc,de`. An unclosed quote runs to the end of the
                    // text.
                    quoted = true;
                    wasQuoted = true;
                }
                else if (c == ',')
                {
                    row.Add(EndCell(cell, trim && !wasQuoted));
                    wasQuoted = false;
                }
                else if (c == '\r' || c == '\n')
                {
                    // Treats "\r\n" as one break, so Windows line ends make no extra empty row.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    EndRow(rows, ref row, cell, trim && !wasQuoted, expectedColumns);
                    wasQuoted = false;
                }
                else
                    cell.Append(c);
            }
            // Flushes the last row. When the text ends with a line break, this row is a single
            // empty cell and is dropped.
            EndRow(rows, ref row, cell, trim && !wasQuoted, expectedColumns);
            return rows.ToArray();
        }

        private static string EndCell(StringBuilder cell, bool trim)
        {
            string value = cell.ToString();
            // Empties the builder so the next cell can reuse it.
            cell.Length = 0;
            return trim ? value.Trim() : value;
        }

        private static void EndRow(List<string[]> rows, ref List<string> row, StringBuilder cell, bool trim, int expectedColumns)
        {
            row.Add(EndCell(cell, trim));
            // Drops a row only when it is one empty cell. That covers blank lines, whitespace-only
            // lines under trim, and a line holding just `""`. A line of `,` gives two empty cells
            // and is kept.
            if (row.Count > 1 || row[0].Length > 0)
                rows.Add(row.ToArray());
            row = new List<string>(expectedColumns);
        }
    }
}
