// Stand-in for FlexFramework.Excel: sheets by name, rows by index, cells by index; the reading is handed on to ExcelDataReader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ExcelDataReader;

namespace FlexFramework.Excel
{
    public class WorkBook
    {
        readonly Dictionary<string, WorkSheet> sheets = new Dictionary<string, WorkSheet>();

        static WorkBook()
        {
            // ExcelDataReader asks for a code-page encoding even for .xlsx files.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        public WorkBook(byte[] data)
        {
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(new MemoryStream(data)))
            {
                do
                {
                    List<Row> rows = new List<Row>();
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++) values[i] = reader.GetValue(i);
                        rows.Add(new Row(values));
                    }
                    sheets[reader.Name] = new WorkSheet(rows);
                } while (reader.NextResult());
            }
        }

        public WorkSheet this[string name] { get { return sheets[name]; } }
    }

    public class WorkSheet
    {
        readonly List<Row> rows;

        internal WorkSheet(List<Row> rows) { this.rows = rows; }

        public Row this[int index] { get { return rows[index]; } }
    }

    public class Row
    {
        readonly Cell[] cells;

        /// <summary>The row's own cells, up to its last filled one.</summary>
        internal Row(object[] values)
        {
            int count = values.Length;
            while (count > 0 && (values[count - 1] == null || values[count - 1] is DBNull)) count--;
            cells = values.Take(count).Select(v => new Cell(v)).ToArray();
        }

        public int Count { get { return cells.Length; } }
        public Cell this[int index] { get { return cells[index]; } }
    }

    public class Cell
    {
        readonly object value;

        internal Cell(object value) { this.value = value is DBNull ? null : value; }

        public T Convert<T>()
        {
            if (typeof(T) == typeof(string)) return (T)(object)System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string s) return (T)System.Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), typeof(T), CultureInfo.InvariantCulture);
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
