// Stand-in host: reports are not rebuilt; a report writes its sections' tables to an HTML file.
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Syrofen.Framework.Adapting;
using Syrofen.Support.Support;

namespace Syrofen.Framework.Windows.Forms.XtraReports.Support
{
    public interface ITableReportSection
    {
        string Title { get; }
        bool AddPageBreak { get; set; }
        bool IsFlexTable { get; set; }
        bool UseBorders { get; set; }
        bool UseColumnWidthInCharacters { get; set; }
        bool UseGroupHeader { get; set; }
        bool WrapTable { get; set; }
        bool DisplayGroupHeader { get; set; }
        void WriteHtml(StringBuilder aHtml);
    }

    public class ReportSectionCollection : List<ITableReportSection>
    {
    }

    public interface IReportGenerator
    {
        string Title { get; }
        ReportSectionCollection ReportSections { get; }
    }

    public class XtraReportGenerator : IReportGenerator
    {
        private readonly ReportSectionCollection m_reportSections = new ReportSectionCollection();

        public XtraReportGenerator(string aName, string aTitle, int aElementId)
        {
            Title = aTitle;
        }

        public XtraReportGenerator(string aName, string aTitle, int aScenarioId, int aElementId) : this(aName, aTitle, aElementId)
        {
        }

        public string Title { get; private set; }

        public ReportSectionCollection ReportSections
        {
            get { return m_reportSections; }
        }
    }

    public class ReportGeneratorCollection : List<IReportGenerator>
    {
        public ReportGeneratorCollection(int aCapacity) : base(aCapacity)
        {
        }

        public string Label { get; set; }
    }

    /// <summary>
    /// A table of an editor model: its columns, or its field definitions when it has none, over
    /// its rows.
    /// </summary>
    public class XtraReportCollectionSection : ITableReportSection
    {
        private readonly IElementEditorModel m_editorModel;

        public XtraReportCollectionSection(string aName, string aTitle, IReportGenerator aGenerator, IElementEditorModel aEditorModel)
        {
            Title = aTitle;
            m_editorModel = aEditorModel;
        }

        public string Title { get; private set; }
        public bool AddPageBreak { get; set; }
        public bool IsFlexTable { get; set; }
        public bool UseBorders { get; set; }
        public bool UseColumnWidthInCharacters { get; set; }
        public bool UseGroupHeader { get; set; }
        public bool WrapTable { get; set; }
        public bool DisplayGroupHeader { get; set; }

        public void WriteHtml(StringBuilder aHtml)
        {
            List<IPositioningFieldDefinition> columns = new List<IPositioningFieldDefinition>();
            ITableEditorModel table = m_editorModel as ITableEditorModel;
            IList columnDefinitions = table != null && table.ColumnDefinitions.Count > 0 ? table.ColumnDefinitions : null;
            foreach (object column in columnDefinitions ?? m_editorModel.FieldDefinitions)
            {
                columns.Add((IPositioningFieldDefinition)(column is ColumnDefinition ? ((ColumnDefinition)column).FieldDefinition : column));
            }
            aHtml.Append("<h2>").Append(WebUtility.HtmlEncode(Title)).Append("</h2>\n<table border=\"1\">\n<tr>");
            foreach (IPositioningFieldDefinition column in columns)
            {
                aHtml.Append("<th>").Append(WebUtility.HtmlEncode(column.Label)).Append("</th>");
            }
            aHtml.Append("</tr>\n");
            for (int position = 0; position < m_editorModel.Count; position++)
            {
                aHtml.Append("<tr>");
                foreach (IPositioningFieldDefinition column in columns)
                {
                    aHtml.Append("<td>").Append(WebUtility.HtmlEncode(FieldDefinitionText.Format(column, column.GetValueAt(position)))).Append("</td>");
                }
                aHtml.Append("</tr>\n");
            }
            aHtml.Append("</table>\n");
        }
    }
}

namespace Syrofen.Framework.Windows.Forms.EditorModel
{
    using Syrofen.Framework.Windows.Forms.XtraReports.Support;

    public interface IReportEditorModel
    {
        IReportGenerator NewReportGenerator(int elementId);
    }

    public interface IReportEditorModelEx : IReportEditorModel
    {
        ReportSectionCollection NewElementResultsReportSection(HmIDCollection ids);
        IList ReportFieldDefinitions();
        string ElementLabel { get; }
        string ReportTypeKey { get; }
    }
}
