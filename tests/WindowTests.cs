/*
 * Drives the module's editor windows through the host's main form, on a temporary copy of the
 * sample file so that saves never touch the original. The constructor overwrites the copy,
 * silences message boxes, shows the main form and opens the copy. xUnit builds a new instance for
 * each test, so each test starts from a freshly copied file, and Dispose closes every form left
 * open. Tests reach controls by their names with Find, press buttons or move focus, and then check
 * grid cells, undo counts, the saved file or the written report.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PipeBreakHost;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Grid.Components;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Framework.Windows.Forms.XtraReports.EditorModel;
using Syrofen.Water.PipeBreak.Forms.Components;
using Xunit;

namespace Syrofen.Water.PipeBreak.Tests
{
    /// <summary>
    /// The editors' windows as the host opens them on a copy of the sample model.
    /// </summary>
    public class WindowTests : System.IDisposable
    {
        private readonly MainForm m_mainForm;
        private readonly string m_fileName = Path.Combine(Path.GetTempPath(), "PipeBreakWindowTests.xml");

        public WindowTests()
        {
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(WindowTests).Assembly.Location), "PipeBreakSample.xml"), m_fileName, true);
            MessageBoxLibrary.Handler = (aMessage, aCaption) => { };
            m_mainForm = new MainForm(null, false);
            m_mainForm.Show();
            m_mainForm.Open(m_fileName);
        }

        public void Dispose()
        {
            // OpenForms is copied to an array first, because closing a form removes it from the
            // collection while it is being enumerated.
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Close();
            }
        }

        private static T Find<T>(Control aParent, string aName) where T : Control
        {
            // The search covers all descendants, and Single throws unless exactly one control has
            // the name, so a renamed or duplicated control fails the test here.
            return (T)aParent.Controls.Find(aName, true).Single();
        }

        [Fact]
        public void AnalysisEditorComputesAndShowsTheResults()
        {
            PipeBreakAnalysisEditorForm form = m_mainForm.OpenAnalysisEditor();
            DataGridView pipes = Find<FlexGridControl>(form, "flexGridControlPipes").Grid;
            // Before Compute runs, the result cell holds the "(N/A)" placeholder rather than a
            // number.
            Assert.Equal("(N/A)", pipes.Rows[0].Cells["PipeBreakResults_WeightedBreakRate"].Value);

            Find<Button>(form, "buttonCompute").PerformClick();

            // The expected value is computed in the test and formatted with six decimals to match
            // the text the grid shows.
            Assert.Equal((0.5 * 0.004 + 0.5 * 7d / 6000d).ToString("F6"), pipes.Rows[0].Cells["PipeBreakResults_WeightedBreakRate"].Value);
            Assert.Equal("600.00", Find<FlexGridControl>(form, "flexGridControlGroups").Grid.Rows[0].Cells["PipeBreakGroupResults_TotalPipeLength"].Value);
        }

        [Fact]
        public void GroupEditorFromTheAnalysisEditorAddsAGroupThatSaveWrites()
        {
            PipeBreakAnalysisEditorForm analysisForm = m_mainForm.OpenAnalysisEditor();
            Find<Button>(analysisForm, "buttonPipeBreakGroups").PerformClick();
            // The click opens the group editor without returning it, so it is looked up among the
            // open forms, and exactly one must exist.
            PipeBreakGroupEditorForm groupForm = System.Windows.Forms.Application.OpenForms.OfType<PipeBreakGroupEditorForm>().Single();
            // The main form stays disabled while the group editor is open and is enabled again
            // once the editor closes.
            Assert.False(m_mainForm.Enabled);

            ListViewControlEx groups = Find<ListViewControlEx>(groupForm, "listViewControlPipeBreakGroup");
            groups.ListViewModel.AddNew();
            // The new group is expected at index 2 with its generated label.
            Assert.Equal("Pipe Break Group - 1", groups.ListView.Items[2].Text);
            groupForm.Close();
            Assert.True(m_mainForm.Enabled);

            m_mainForm.HostSession.Save();
            // Save writes to the temporary copy, which is then checked for the new group's label
            // attribute.
            Assert.Contains("label=\"Pipe Break Group - 1\"", File.ReadAllText(m_fileName));
        }

        [Fact]
        public void FieldBoxWritesOnlyWhatTheUserTyped()
        {
            Find<Button>(m_mainForm.OpenAnalysisEditor(), "buttonPipeBreakGroups").PerformClick();
            PipeBreakGroupEditorForm groupForm = System.Windows.Forms.Application.OpenForms.OfType<PipeBreakGroupEditorForm>().Single();
            TextBox history = (TextBox)Find<FieldDefinitionControl>(groupForm, "fieldDefinitionControlGroupHistoryLength").InputControl;
            Control groups = Find<ListViewControlEx>(groupForm, "listViewControlPipeBreakGroup").ListView;
            UndoManager undoManager = m_mainForm.HostSession.Project.UndoManager;
            // Baseline count, so the checks below measure only what focus changes add.
            int count = undoManager.Count;

            groupForm.ActiveControl = history;
            groupForm.ActiveControl = groups;
            // Entering and leaving the box without typing must not add an undo entry.
            Assert.Equal(count, undoManager.Count);

            groupForm.ActiveControl = history;
            history.Text = "12.5";
            groupForm.ActiveControl = groups;
            Assert.Equal(count + 1, undoManager.Count);
            // Typing and then leaving adds exactly one entry, and the box then shows the value
            // reformatted to two decimals.
            Assert.Equal("12.50", history.Text);
        }

        [Fact]
        public void AlternativeEditorShowsItsInputsAndReport()
        {
            Form form = m_mainForm.OpenAlternativeEditor(TestModel.FuturePipeBreak);
            Assert.Equal("6", Find<FlexGridControl>(form, "flexGridControlPipes").Grid.Rows[0].Cells["PipeBreak_Breaks"].Value);

            Find<Button>(form, "buttonReport").PerformClick();

            // The report is written to a file whose name is kept in a static property, and its
            // HTML must contain the expected cell.
            Assert.Contains("<td>20.00</td>", File.ReadAllText(XtraGenericReportModel.LastReportFileName));
        }
    }
}
