// Stand-in for the FlexFramework Excel reader asset (FlexFramework.Excel): a workbook made from .xlsx bytes, its
// sheets looked up by name, each row as its cell texts. The reading is handed on to the ExcelDataReader package.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace FlexFramework.Excel
{
    public class WorkBook
    {
        private readonly Dictionary<string, List<string[]>> _sheets = new();

        public WorkBook(byte[] bytes)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            using var reader = ExcelReaderFactory.CreateOpenXmlReader(new MemoryStream(bytes));
            do
            {
                var rows = new List<string[]>();
                while (reader.Read())
                {
                    var cells = new string[reader.FieldCount];
                    for (var i = 0; i < cells.Length; i++)
                        cells[i] = Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture) ?? "";
                    rows.Add(cells);
                }
                _sheets[reader.Name] = rows;
            } while (reader.NextResult());
        }

        /// <summary>The rows of the named sheet, each as its cell texts; null when there is no such sheet.</summary>
        public List<string[]> this[string sheetName] => _sheets.TryGetValue(sheetName, out var rows) ? rows : null;
    }

    /// <summary>The row of a sheet that holds the column names.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
        public TableAttribute(int headerRow)
        {
            HeaderRow = headerRow;
        }

        public int HeaderRow { get; }
    }

    /// <summary>The column a field is read from.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ColumnAttribute : Attribute
    {
        public ColumnAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
