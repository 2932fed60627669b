// Stand-in host: the model builder's source types. A source is a file (or, for a multi-file type,
// a folder of files, one table a file); a type whose reader can't be had here reads .csv files.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Syrofen.Calculations.Support.Graphing;
using Syrofen.Framework.Support;
using Syrofen.ModelBuilder.Conversion;
using Syrofen.Support.Support;

namespace Syrofen.ModelBuilder
{
    public interface IDatabaseFieldValueAccessor
    {
        /// <summary>
        /// The value of a column in the current record; DBNull when blank.
        /// </summary>
        object GetFieldValue(string aFieldName);
    }

    /// <summary>
    /// The records of the open table, one current at a time.
    /// </summary>
    public interface IDatabaseRecordAccessor : IDatabaseFieldValueAccessor
    {
        int GetNumRecords();
        void MoveTo(int aPosition);

        /// <summary>
        /// Makes the record of the table row given (an int) current; false when the open view
        /// does not hold it.
        /// </summary>
        bool Find(object aRecord);

        /// <summary>
        /// The table row index of the current record.
        /// </summary>
        int CurrentRowIndex { get; }
    }

    public interface IExternalDatabaseType : IDatabaseFieldValueAccessor, IDisposable
    {
        HmEnumExternalDatabaseTypes EnumID { get; set; }
        int ID { get; }
        string Label { get; set; }
        string Extension { get; set; }
        string ConnectionString { get; set; }
        bool IsMultiFile { get; }
        bool ShouldCompareFieldnamesInsensitively { get; }

        /// <summary>
        /// The file patterns the type reads, ";"-separated.
        /// </summary>
        string FileFilter { get; }

        IList<string> TableNames(string aDataSource);
        IList<string> ColumnNames(string aDataSource, string aTableName);
        void OpenTable(string aDataSource, string aTableName, string aWhereClause);
        DataView GetDataView(string aDataSource, string aTableName, string aWhereClause);
        bool BrowseForDataSource(IExternalDatabaseLink aLink, bool aIsExport);

        /// <summary>
        /// The line of a row of the open table, or null.
        /// </summary>
        GeometryPolyline LineOf(int aRowIndex);

        IDataSynchronizer GetSynchronizer(IExternalDatabaseLink aexdblink, SyncDirection syncDirection);
    }

    /// <summary>
    /// A source type: its id, label, file filter and connection string, and the table it has
    /// open with its current record. A WHERE clause filters the rows as a DataView.RowFilter.
    /// </summary>
    public abstract class HmExternalDatabaseTypeBase : IExternalDatabaseType, IDatabaseRecordAccessor
    {
        private static readonly string[] s_nativeExtensions = { ".dbf", ".shp", ".xls", ".xlsx" };
        private SourceTable m_table;
        private DataView m_view;
        private int m_position = -1;

        protected HmExternalDatabaseTypeBase(HmEnumExternalDatabaseTypes aEnumID, string aLabel, string aExtension, string aConnectionString)
        {
            EnumID = aEnumID;
            Label = aLabel;
            Extension = aExtension;
            ConnectionString = aConnectionString;
        }

        public HmEnumExternalDatabaseTypes EnumID { get; set; }
        public string Label { get; set; }

        public int ID
        {
            get { return (int)EnumID; }
        }
        public string Extension { get; set; }
        public string ConnectionString { get; set; }

        public virtual bool IsMultiFile
        {
            get { return false; }
        }

        /// <summary>
        /// Column names of these sources are not case-sensitive.
        /// </summary>
        public virtual bool ShouldCompareFieldnamesInsensitively
        {
            get { return true; }
        }

        /// <summary>
        /// The type's own patterns when they are .dbf, .shp, .xls or .xlsx; else "*.csv".
        /// </summary>
        public string FileFilter
        {
            get
            {
                string[] patterns = (Extension ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                return patterns.Length > 0 && patterns.All(p => s_nativeExtensions.Contains(Path.GetExtension(p).ToLowerInvariant()))
                    ? string.Join(";", patterns)
                    : "*.csv";
            }
        }

        public virtual IDataSynchronizer GetSynchronizer(IExternalDatabaseLink aexdblink, SyncDirection syncDirection)
        {
            return new HmDataSynchronizer(aexdblink);
        }

        public override string ToString()
        {
            return Label;
        }

        #region Tables

        /// <summary>
        /// A multi-file type's tables are the matching files of its folder; a file's are its
        /// sheets, or the file itself.
        /// </summary>
        public IList<string> TableNames(string aDataSource)
        {
            if (IsMultiFile)
            {
                return MatchingFiles(aDataSource).Select(Path.GetFileNameWithoutExtension).ToList();
            }
            return SourceTableReader.TableNames(aDataSource);
        }

        public IList<string> ColumnNames(string aDataSource, string aTableName)
        {
            return Read(aDataSource, aTableName).Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
        }

        public void OpenTable(string aDataSource, string aTableName, string aWhereClause)
        {
            m_table = Read(aDataSource, aTableName);
            m_view = new DataView(m_table.Table);
            if (!string.IsNullOrWhiteSpace(aWhereClause))
            {
                m_view.RowFilter = aWhereClause;
            }
            m_position = -1;
        }

        /// <summary>
        /// Opens the table and gives its rows.
        /// </summary>
        public DataView GetDataView(string aDataSource, string aTableName, string aWhereClause)
        {
            OpenTable(aDataSource, aTableName, aWhereClause);
            return m_view;
        }

        /// <summary>
        /// Asks for the source, a file of the type's patterns or the folder of a multi-file
        /// type, and sets it on the link; false when the user cancels.
        /// </summary>
        public virtual bool BrowseForDataSource(IExternalDatabaseLink aLink, bool aIsExport)
        {
            string source = null;
            if (IsMultiFile)
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = aLink.ExternalDataSource })
                {
                    source = dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
                }
            }
            else
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = Label + " (" + FileFilter + ")|" + FileFilter, CheckFileExists = true })
                {
                    source = dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
                }
            }
            if (source == null)
            {
                return false;
            }
            aLink.ExternalDataSource = source;
            return true;
        }

        public GeometryPolyline LineOf(int aRowIndex)
        {
            return m_table == null || m_table.Lines == null ? null : m_table.Lines[aRowIndex];
        }

        private SourceTable Read(string aDataSource, string aTableName)
        {
            if (!IsMultiFile)
            {
                return SourceTableReader.Read(aDataSource, aTableName);
            }
            string fileName = MatchingFiles(aDataSource).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), aTableName, StringComparison.OrdinalIgnoreCase));
            if (fileName == null)
            {
                throw new FileNotFoundException(TextManager.Current["MBTableNotFound", aTableName, aDataSource]);
            }
            return SourceTableReader.Read(fileName, aTableName);
        }

        private IEnumerable<string> MatchingFiles(string aFolder)
        {
            return FileFilter.Split(';').SelectMany(p => Directory.GetFiles(aFolder, p.Trim())).OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #region IDatabaseRecordAccessor

        public int GetNumRecords()
        {
            return m_view == null ? 0 : m_view.Count;
        }

        public void MoveTo(int aPosition)
        {
            m_position = aPosition;
        }

        public bool Find(object aRecord)
        {
            for (int position = 0; m_view != null && position < m_view.Count; position++)
            {
                if (m_table.Table.Rows.IndexOf(m_view[position].Row) == (int)aRecord)
                {
                    m_position = position;
                    return true;
                }
            }
            return false;
        }

        public int CurrentRowIndex
        {
            get { return m_table.Table.Rows.IndexOf(m_view[m_position].Row); }
        }

        /// <summary>
        /// The column is matched by case only when the synchronizer compares names so.
        /// </summary>
        public object GetFieldValue(string aFieldName)
        {
            DataColumn column = m_table.Table.Columns.Cast<DataColumn>().FirstOrDefault(c => SupportLibrary.FieldNamesEqual(c.ColumnName, aFieldName));
            if (column == null)
            {
                throw new ArgumentException(TextManager.Current["MBFieldNotFound", aFieldName, m_table.Table.TableName]);
            }
            return m_view[m_position].Row[column];
        }

        /// <summary>
        /// The rows of the open view's table.
        /// </summary>
        public IEnumerable<int> OpenRowIndexes()
        {
            return m_view == null ? Enumerable.Empty<int>() : m_view.Cast<DataRowView>().Select(r => m_table.Table.Rows.IndexOf(r.Row));
        }

        #endregion

        /// <summary>
        /// Lets go of the open table.
        /// </summary>
        public virtual void Dispose()
        {
            m_view = null;
            m_table = null;
            m_position = -1;
        }
    }

    public class HmOleDBExternalDatabaseType : HmExternalDatabaseTypeBase
    {
        public HmOleDBExternalDatabaseType(HmEnumExternalDatabaseTypes aenumid, string alabel, string aextension, string aconnectionString)
            : base(aenumid, alabel, aextension, aconnectionString)
        {
        }
    }

    /// <summary>
    /// Takes a folder; each matching file is a table.
    /// </summary>
    public class HmOleDBMultifileExternalDatabaseType : HmExternalDatabaseTypeBase
    {
        public HmOleDBMultifileExternalDatabaseType(HmEnumExternalDatabaseTypes aenumid, string alabel, string aextension, string aconnectionString)
            : base(aenumid, alabel, aextension, aconnectionString)
        {
        }

        public override bool IsMultiFile
        {
            get { return true; }
        }
    }

    public class HmOleDBUniversalDataLinkExternalDatabaseType : HmExternalDatabaseTypeBase
    {
        public HmOleDBUniversalDataLinkExternalDatabaseType(HmEnumExternalDatabaseTypes aenumid, string alabel, string aextension, string aconnectionString)
            : base(aenumid, alabel, aextension, aconnectionString)
        {
        }
    }

    public class HmOracleExternalDatabaseType : HmExternalDatabaseTypeBase
    {
        public HmOracleExternalDatabaseType(HmEnumExternalDatabaseTypes aenumid, string alabel, string aextension, string aconnectionString)
            : base(aenumid, alabel, aextension, aconnectionString)
        {
        }
    }

    public class HmDAOExternalDatabaseType : HmExternalDatabaseTypeBase
    {
        public HmDAOExternalDatabaseType(HmEnumExternalDatabaseTypes aenumid, string alabel, string aextension, string aconnectionString)
            : base(aenumid, alabel, aextension, aconnectionString)
        {
        }
    }

    public class HmAutoCADExternalDatabaseType : HmExternalDatabaseTypeBase
    {
        public HmAutoCADExternalDatabaseType(HmEnumExternalDatabaseTypes aenumid, string alabel, string aextension, string aconnectionString)
            : base(aenumid, alabel, aextension, aconnectionString)
        {
        }
    }

    /// <summary>
    /// One .dbf file; it has no connection string.
    /// </summary>
    public class HmDBaseExternalDatabaseType : HmExternalDatabaseTypeBase
    {
        public HmDBaseExternalDatabaseType(HmEnumExternalDatabaseTypes aenumid, string alabel, string aextension)
            : base(aenumid, alabel, aextension, string.Empty)
        {
        }
    }

    /// <summary>
    /// One .shp file with its .dbf; its lines are the records' geometry.
    /// </summary>
    public class HmShapefileExternalDatabaseType2 : HmExternalDatabaseTypeBase
    {
        public HmShapefileExternalDatabaseType2(HmEnumExternalDatabaseTypes aenumid, string alabel, string aextension)
            : base(aenumid, alabel, aextension, string.Empty)
        {
        }
    }

    /// <summary>
    /// A geodatabase, offered only with the ArcGIS helper.
    /// </summary>
    public class HmGeodatabaseExternalDatabaseType : HmExternalDatabaseTypeBase
    {
        public HmGeodatabaseExternalDatabaseType(HmEnumExternalDatabaseTypes aenumid, ISyrofenArcGisHelper aArcGisHelper, string alabel, string aextension, string aconnectionString)
            : base(aenumid, alabel, aextension, aconnectionString)
        {
            ArcGisHelper = aArcGisHelper;
        }

        public ISyrofenArcGisHelper ArcGisHelper { get; private set; }
    }

    /// <summary>
    /// A geometric network, offered only with the ArcGIS helper.
    /// </summary>
    public class HmGeonetworkExternalDatabaseType : HmExternalDatabaseTypeBase
    {
        public HmGeonetworkExternalDatabaseType(HmEnumExternalDatabaseTypes aenumid, ISyrofenArcGisHelper aArcGisHelper, string alabel, string aextension, string aconnectionString)
            : base(aenumid, alabel, aextension, aconnectionString)
        {
            ArcGisHelper = aArcGisHelper;
        }

        public ISyrofenArcGisHelper ArcGisHelper { get; private set; }
    }
}
