using System;
using System.Data;
using System.IO;

namespace Server.Serial_Connection
{
    /// <summary>
    /// A robot log (operation events, battery run time, last operations) as a payload: the column
    /// count and names, the row count, then each row: its time (DateTime ticks) and the other
    /// cells as text. The first column is always the time, so the screens format it themselves.
    /// </summary>
    public partial class Protocol
    {
        #region Methods
        public static DataTable New_table(params string[] column_names)
        {
            DataTable table = new DataTable();
            for (int i = 0; i < column_names.Length; i++)
            {
                table.Columns.Add(column_names[i], i == 0 ? typeof(DateTime) : typeof(string));
            }
            return table;
        }

        public static void Write_table(BinaryWriter writer, DataTable table)
        {
            writer.Write(table.Columns.Count);
            foreach (DataColumn column in table.Columns)
            {
                writer.Write(column.ColumnName);
            }
            writer.Write(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                writer.Write(((DateTime)row[0]).Ticks);
                for (int i = 1; i < table.Columns.Count; i++)
                {
                    writer.Write(row[i].ToString());
                }
            }
        }

        public static DataTable Read_table(BinaryReader reader)
        {
            string[] column_names = new string[reader.ReadInt32()];
            for (int i = 0; i < column_names.Length; i++)
            {
                column_names[i] = reader.ReadString();
            }
            DataTable table = New_table(column_names);
            for (int rows = reader.ReadInt32(); rows > 0; rows--)
            {
                object[] cells = new object[column_names.Length];
                cells[0] = new DateTime(reader.ReadInt64());
                for (int i = 1; i < cells.Length; i++)
                {
                    cells[i] = reader.ReadString();
                }
                table.Rows.Add(cells);
            }
            return table;
        }
        #endregion
    }
}
