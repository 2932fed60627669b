// Stand-in host: the readers of the source files: CSV (header row, comma) for the sources whose
// own reader can't be had here, dBase and shapefiles through NetTopologySuite.IO.Esri.Shapefile,
// Excel workbooks through ExcelDataReader.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ExcelDataReader;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using Syrofen.Calculations.Support.Graphing;

namespace Syrofen.Calculations.Support.Graphing
{
    public struct GeometryPoint
    {
        public GeometryPoint(double aX, double aY)
        {
            X = aX;
            Y = aY;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }

    /// <summary>
    /// The vertices of a line, in order.
    /// </summary>
    public class GeometryPolyline : List<GeometryPoint>
    {
        public GeometryPolyline()
        {
        }

        public GeometryPolyline(IEnumerable<GeometryPoint> aPoints) : base(aPoints)
        {
        }

        /// <summary>
        /// The vertices as text, "x y" pairs joined by ", ".
        /// </summary>
        public override string ToString()
        {
            return string.Join(", ", this.Select(p => string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.X, p.Y)));
        }
    }
}

namespace Syrofen.ModelBuilder.Conversion
{
    /// <summary>
    /// One table of a source: its rows, and each row's line when the source has lines.
    /// </summary>
    public class SourceTable
    {
        public SourceTable(DataTable aTable, IList<GeometryPolyline> aLines)
        {
            Table = aTable;
            Lines = aLines;
        }

        public DataTable Table { get; private set; }

        /// <summary>
        /// The line of each row (by row index), or null when the source has no geometry.
        /// </summary>
        public IList<GeometryPolyline> Lines { get; private set; }
    }

    /// <summary>
    /// Reads a source file into a table, by its extension: .dbf and .shp, .xls and .xlsx, and
    /// comma-separated text for any other file. A column whose values are all numbers is a number
    /// column; blank cells are DBNull.
    /// </summary>
    public static class SourceTableReader
    {
        /// <summary>
        /// The tables of a file: the sheets of a workbook, else the file itself.
        /// </summary>
        public static IList<string> TableNames(string aFileName)
        {
            if (IsExcel(aFileName))
            {
                using (IExcelDataReader reader = OpenExcel(aFileName))
                {
                    List<string> names = new List<string>();
                    do
                    {
                        names.Add(reader.Name);
                    }
                    while (reader.NextResult());
                    return names;
                }
            }
            return new List<string> { Path.GetFileNameWithoutExtension(aFileName) };
        }

        public static SourceTable Read(string aFileName, string aTableName)
        {
            switch (Path.GetExtension(aFileName).ToLowerInvariant())
            {
                case ".shp":
                    return ReadShapefile(aFileName);
                case ".dbf":
                    return ReadDbf(aFileName);
                case ".xls":
                case ".xlsx":
                    return ReadExcel(aFileName, aTableName);
                default:
                    return ReadCsv(aFileName);
            }
        }

        #region Readers

        private static SourceTable ReadCsv(string aFileName)
        {
            string[] lines = File.ReadAllLines(aFileName);
            List<object[]> rows = new List<object[]>();
            string[] columns = lines.Length == 0 ? new string[0] : SplitCsvLine(lines[0]);
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length > 0)
                {
                    rows.Add(SplitCsvLine(lines[i]).Select(v => v.Length == 0 ? null : (object)v).ToArray());
                }
            }
            return new SourceTable(BuildTable(Path.GetFileNameWithoutExtension(aFileName), columns, rows), null);
        }

        private static SourceTable ReadDbf(string aFileName)
        {
            List<object[]> rows = new List<object[]>();
            string[] columns;
            using (DbfReader reader = new DbfReader(aFileName, Encoding.UTF8))
            {
                columns = reader.Fields.Select(f => f.Name).ToArray();
                while (reader.Read())
                {
                    rows.Add(reader.Fields.Select(f => f.Value).ToArray());
                }
            }
            return new SourceTable(BuildTable(Path.GetFileNameWithoutExtension(aFileName), columns, rows), null);
        }

        private static SourceTable ReadShapefile(string aFileName)
        {
            Feature[] features = Shapefile.ReadAllFeatures(aFileName);
            string[] columns = features.Length == 0 ? new string[0] : features[0].Attributes.GetNames();
            List<object[]> rows = new List<object[]>();
            List<GeometryPolyline> lines = new List<GeometryPolyline>();
            foreach (Feature feature in features)
            {
                rows.Add(columns.Select(c => feature.Attributes[c]).ToArray());
                lines.Add(feature.Geometry is ILineal
                    ? new GeometryPolyline(feature.Geometry.Coordinates.Select(c => new GeometryPoint(c.X, c.Y)))
                    : null);
            }
            return new SourceTable(BuildTable(Path.GetFileNameWithoutExtension(aFileName), columns, rows), lines);
        }

        /// <summary>
        /// One sheet; its first row names the columns.
        /// </summary>
        private static SourceTable ReadExcel(string aFileName, string aSheetName)
        {
            using (IExcelDataReader reader = OpenExcel(aFileName))
            {
                while (reader.Name != aSheetName)
                {
                    if (!reader.NextResult())
                    {
                        throw new ArgumentException("No sheet " + aSheetName + " in " + aFileName);
                    }
                }
                string[] columns = null;
                List<object[]> rows = new List<object[]>();
                while (reader.Read())
                {
                    object[] values = Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue).ToArray();
                    if (columns == null)
                    {
                        columns = values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray();
                    }
                    else if (values.Any(v => v != null))
                    {
                        rows.Add(values);
                    }
                }
                return new SourceTable(BuildTable(aSheetName, columns ?? new string[0], rows), null);
            }
        }

        #endregion

        #region Helpers

        private static bool IsExcel(string aFileName)
        {
            string extension = Path.GetExtension(aFileName).ToLowerInvariant();
            return extension == ".xls" || extension == ".xlsx";
        }

        /// <summary>
        /// On .NET Framework and Mono the code pages of .xls files are built in; nothing is
        /// registered.
        /// </summary>
        private static IExcelDataReader OpenExcel(string aFileName)
        {
            return ExcelReaderFactory.CreateReader(File.OpenRead(aFileName));
        }

        /// <summary>
        /// Splits a line at commas outside double quotes; "" inside quotes is one quote.
        /// </summary>
        private static string[] SplitCsvLine(string aLine)
        {
            List<string> values = new List<string>();
            StringBuilder value = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < aLine.Length; i++)
            {
                char c = aLine[i];
                if (c == '"' && quoted && i + 1 < aLine.Length && aLine[i + 1] == '"')
                {
                    value.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    values.Add(value.ToString().Trim());
                    value.Clear();
                }
                else
                {
                    value.Append(c);
                }
            }
            values.Add(value.ToString().Trim());
            return values.ToArray();
        }

        /// <summary>
        /// A table whose column types fit the values: numbers, booleans, dates or text.
        /// </summary>
        private static DataTable BuildTable(string aName, string[] aColumns, List<object[]> aRows)
        {
            DataTable table = new DataTable(aName) { Locale = CultureInfo.InvariantCulture };
            for (int column = 0; column < aColumns.Length; column++)
            {
                List<object> values = aRows.Select(r => column < r.Length ? r[column] : null).Where(v => v != null && v != DBNull.Value).ToList();
                Type type = values.Count > 0 && values.All(IsNumber) ? typeof(double)
                    : values.Count > 0 && values.All(v => v is bool) ? typeof(bool)
                    : values.Count > 0 && values.All(v => v is DateTime) ? typeof(DateTime)
                    : typeof(string);
                table.Columns.Add(aColumns[column], type);
            }
            foreach (object[] row in aRows)
            {
                DataRow dataRow = table.NewRow();
                for (int column = 0; column < aColumns.Length && column < row.Length; column++)
                {
                    Type type = table.Columns[column].DataType;
                    object value = row[column];
                    dataRow[column] = value == null || value == DBNull.Value ? DBNull.Value
                        : type == typeof(double) ? Convert.ToDouble(value, CultureInfo.InvariantCulture)
                        : type == typeof(string) ? Convert.ToString(value, CultureInfo.InvariantCulture)
                        : value;
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        private static bool IsNumber(object aValue)
        {
            double number;
            string text = aValue as string;
            return text != null
                ? double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                : aValue is double || aValue is float || aValue is int || aValue is long || aValue is decimal || aValue is short;
        }

        #endregion
    }
}
