using System;
using System.Data;

namespace Business
{
    /// <summary>
    /// Base of every business class: each job is a method on a short-lived object that the caller disposes.
    /// </summary>
    public abstract class BllDisposable : IDisposable
    {
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>Adds to a table shaped by a query the comma-separated columns that its rows are later given and it lacks; each keeps the values as given.</summary>
        protected static void EnsureColumns(DataTable toTable, string tcColumns)
        {
            foreach (string lcColumn in tcColumns.Split(','))
                if (!toTable.Columns.Contains(lcColumn)) toTable.Columns.Add(lcColumn, typeof(object));
        }

        /// <summary>A caller's filter list ('A~B', or A~B without the outer quotes) with each quote inside it doubled, so that no entry closes its literal.</summary>
        protected static string EscapeFilterList(string tcList)
        {
            string lcList = tcList.Trim();
            bool llQuoted = lcList.Length >= 2 && lcList.StartsWith("'") && lcList.EndsWith("'");
            if (llQuoted)
            {
                lcList = lcList.Substring(1, lcList.Length - 2);
            }
            lcList = lcList.Replace("'", "''");
            return llQuoted ? "'" + lcList + "'" : lcList;
        }
    }
}
