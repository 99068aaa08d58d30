// Stand-in for Ideafixxxer's CsvParser, in the static form this project calls
// (CsvParser.Parse(text)): splits CSV text into rows of fields. Fields are separated by commas and
// rows by line breaks (\r\n, \n or \r); a quoted field may hold commas, line breaks and doubled
// quotes ("" for "). A line break at the very end makes no extra row.
using System.Collections.Generic;
using System.Text;

namespace Ideafixxxer.CsvParser
{
    public static class CsvParser
    {
        public static string[][] Parse(string csvData)
        {
            var rows = new List<string[]>();
            if (string.IsNullOrEmpty(csvData)) return rows.ToArray();

            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            int i = 0, n = csvData.Length;
            while (i < n)
            {
                char c = csvData[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < n && csvData[i + 1] == '"') { field.Append('"'); i += 2; continue; }
                        quoted = false;
                    }
                    else field.Append(c);
                    i++;
                    continue;
                }
                switch (c)
                {
                    case '"':
                        quoted = true;
                        break;
                    case ',':
                        row.Add(field.ToString());
                        field.Clear();
                        break;
                    case '\r':
                    case '\n':
                        if (c == '\r' && i + 1 < n && csvData[i + 1] == '\n') i++;
                        row.Add(field.ToString());
                        field.Clear();
                        rows.Add(row.ToArray());
                        row.Clear();
                        break;
                    default:
                        field.Append(c);
                        break;
                }
                i++;
            }
            char last = csvData[n - 1];
            if (quoted || row.Count > 0 || field.Length > 0 || (last != '\n' && last != '\r'))
            {
                row.Add(field.ToString());
                rows.Add(row.ToArray());
            }
            return rows.ToArray();
        }
    }
}
