// Stand-in host: reports are not rebuilt; a report writes its sections' tables to an HTML file.
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Net;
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

namespace Syrofen.Framework.Windows.Forms.Support
{
    using System.Drawing;

    public delegate SizeF MeasureStringDelegate(string aText, Font aFont);
}

namespace Syrofen.Framework.Windows.Forms.XtraReports.EditorModel
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Syrofen.Framework.Application;
    using Syrofen.Framework.Windows.Forms.Forms;
    using Syrofen.Framework.Windows.Forms.Support;
    using Syrofen.Framework.Windows.Forms.XtraReports.Support;

    /// <summary>
    /// Runs a report: writes the sections of its generators to an HTML file in the temp folder,
    /// then shows that file's tables in a plain window.
    /// </summary>
    public class XtraGenericReportModel : IDisposable
    {
        private readonly ReportGeneratorCollection m_reportGenerators;

        public XtraGenericReportModel(IProject aProject, ReportGeneratorCollection aReportGenerators)
        {
            m_reportGenerators = aReportGenerators;
        }

        public MeasureStringDelegate MeasureStringDelegate { get; set; }
        public bool UsePageBreak { get; set; }
        public string ReportFileName { get; private set; }

        /// <summary>
        /// The file of the last report run.
        /// </summary>
        public static string LastReportFileName { get; private set; }

        public bool RunReport()
        {
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>");
            html.Append(WebUtility.HtmlEncode(m_reportGenerators.Label)).Append("</title></head><body>\n<h1>").Append(WebUtility.HtmlEncode(m_reportGenerators.Label)).Append("</h1>\n");
            foreach (IReportGenerator generator in m_reportGenerators)
            {
                foreach (ITableReportSection section in generator.ReportSections)
                {
                    section.WriteHtml(html);
                }
            }
            html.Append("</body></html>\n");
            ReportFileName = Path.Combine(Path.GetTempPath(), "PipeBreakReport-" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(ReportFileName, html.ToString());
            LastReportFileName = ReportFileName;
            return true;
        }

        /// <summary>
        /// Shows the report's file in a window, its tags stripped.
        /// </summary>
        public void OpenReport()
        {
            Form window = new Form { Text = m_reportGenerators.Label, Width = 800, Height = 600 };
            string text = System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(ReportFileName), "</(td|th)>", "\t");
            text = System.Text.RegularExpressions.Regex.Replace(text, "</(tr|h1|h2)>", Environment.NewLine);
            text = WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", string.Empty));
            TextBox textBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false, Text = ReportFileName + Environment.NewLine + text };
            window.Controls.Add(textBox);
            window.Show();
            textBox.Select(0, 0);
        }

        public void Dispose()
        {
        }
    }
}

namespace Syrofen.Framework.Windows.Forms.Forms
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// The forms opened for a long task, closed together when it ends.
    /// </summary>
    public class FormManager
    {
        private static readonly FormManager s_current = new FormManager();
        private readonly List<Form> m_forms = new List<Form>();

        public static FormManager Current
        {
            get { return s_current; }
        }

        public void Add(Form aForm)
        {
            m_forms.Add(aForm);
        }

        public void CloseAll()
        {
            foreach (Form form in m_forms)
            {
                form.Close();
                form.Dispose();
            }
            m_forms.Clear();
        }
    }

    /// <summary>
    /// A progress window for a task; it is kept by the form manager until the task ends.
    /// </summary>
    public class EyeCandyProgressForm : Form
    {
        public EyeCandyProgressForm(object aTaskModel, object aOwnerWindow)
        {
            Text = TextManager.Current["PleaseWait"];
            FormManager.Current.Add(this);
        }
    }
}
