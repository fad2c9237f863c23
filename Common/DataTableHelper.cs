/*
 * Copies the rows of a DataTable that match a filter expression into a new table with the same
 * schema, in the given sort order.
 */
using System.Data;

namespace Common
{
    public static class DataTableHelper
    {
        public static DataTable GetNewDataTable(DataTable dt, string condition, string sortStr)
        {
            var newTable = dt.Clone();
            var findRows = dt.Select(condition, sortStr);

            // No match gives null, not an empty table, so callers must check for null.
            if (findRows.Length == 0) return null;

            foreach (var row in findRows)
            {
                newTable.ImportRow(row);
            }

            return newTable;
        }
    }
}
