using System.Collections.Generic;
using System.Linq;

namespace MyClasses
{
    public static class MyCSV
    {
        /// <summary>
        /// Reads comma-separated rows into row name (first column) to the other columns. Blank lines
        /// are skipped; with isHasHeader the first row is a header and is skipped too.
        /// </summary>
        public static Dictionary<string, string[]> DeserializeByRowAndRowName(string text, bool isHasHeader)
        {
            Dictionary<string, string[]> rows = new Dictionary<string, string[]>();
            IEnumerable<string> lines = text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0);
            foreach (string line in lines.Skip(isHasHeader ? 1 : 0))
            {
                string[] columns = line.Split(',');
                rows[columns[0].Trim()] = columns.Skip(1).Select(column => column.Trim()).ToArray();
            }
            return rows;
        }
    }
}
