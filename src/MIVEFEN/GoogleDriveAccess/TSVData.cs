/*
 * Parses tab-separated text. The first non-empty line becomes Headers, and every later non-empty
 * line becomes one Row keyed by header name.
 */
using System.Collections.Generic;

namespace MIVEFEN.GoogleDriveAccess
{
    public class TSVData
    {
        public class Row : Dictionary<string, string>
        {
        }

        public string[] Headers { get; private set; }
        public List<Row> Rows { get; private set; }

        public TSVData(string text)
        {
            Headers = new string[0];
            Rows = new List<Row>();
            foreach (string line in text.Split('\n'))
            {
                // Dropping a trailing carriage return keeps Windows line endings out of the last
                // cell and lets blank lines be skipped.
                string trimmed = line.TrimEnd('\r');
                if (trimmed.Length == 0)
                    continue;

                string[] cells = trimmed.Split('\t');
                if (Headers.Length == 0)
                {
                    Headers = cells;
                    continue;
                }

                Row row = new Row();
                // Cells past the header count are dropped, and missing cells leave keys absent.
                // For example, headers a, b, c with the line "1\t2" give {a:1, b:2}. With
                // duplicate headers, the later cell wins.
                for (int i = 0; i < Headers.Length && i < cells.Length; i++)
                    row[Headers[i]] = cells[i];
                Rows.Add(row);
            }
        }
    }
}
