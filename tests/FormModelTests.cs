/*
 * Drives the pipe break editor form models (analysis, group and alternative) against the shared
 * test model, with the test class itself acting as the parent form that receives commands. The
 * constructor registers the numerical engine and records each application change type and each
 * changed scenario ID raised by the model's event channels. Tests can then assert on the order of
 * analysis, selection and scenario notifications. Each test builds a form model, calls its
 * commands (validate, compute, scenario switching, zoom, drawing pick, report) and checks results
 * through editor field definitions, the data set, and the feature manager's status text and
 * selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syrofen.Domain;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.XtraReports.EditorModel;
using Syrofen.Mapping.Support;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Application.Alternatives;
using Syrofen.Water.PipeBreak.Application.Components;
using Syrofen.Water.PipeBreak.Calculations.CalculationEngine;
using Syrofen.Water.PipeBreak.EditorModel.Alternatives;
using Syrofen.Water.PipeBreak.EditorModel.Collections;
using Syrofen.Water.PipeBreak.Support;
using Xunit;

namespace Syrofen.Water.PipeBreak.Tests
{
    /// <summary>
    /// Implements IParentFormUIModel so that form models opening other editors call back into
    /// ExecuteCommand here rather than showing a form.
    /// </summary>
    public class FormModelTests : IParentFormUIModel
    {
        private readonly TestModel m_model = new TestModel();
        private readonly FeatureManager m_featureManager = new FeatureManager();
        /// <summary>
        /// Change types in the order the application event channel raised them; tests compare the
        /// whole sequence.
        /// </summary>
        private readonly List<ApplicationChangeType> m_changes = new List<ApplicationChangeType>();
        /// <summary>
        /// One entry per ScenarioChanged event, so a scenario reported twice appears twice.
        /// </summary>
        private readonly List<int> m_changedScenarios = new List<int>();
        /// <summary>
        /// Arguments of the last command that reached ExecuteCommand; null until one arrives.
        /// </summary>
        private object[] m_command;

        public FormModelTests()
        {
            m_model.DataSet.RegisterNumericalEngine("PipeBreakNumericalEngine", new PipeBreakAnalysisNumericalEngine(m_model.DataSet));
            m_model.ApplicationModel.ApplicationEventChannel.ApplicationChanged += (s, e) => m_changes.Add(e.ChangeType);
            m_model.ApplicationModel.ScenarioEventChannel.ScenarioChanged += (s, e) => m_changedScenarios.Add(e.ScenarioID);
        }

        /// <summary>
        /// Only the group form command is expected: any other command type fails the test at once.
        /// The arguments are kept for later checks.
        /// </summary>
        public void ExecuteCommand(CommandType aCommandType, object[] aArguments)
        {
            Assert.Equal(CommandType.PipeBreakGroupForm, aCommandType);
            m_command = aArguments;
        }

        private PipeBreakAnalysisEditorFormModel NewAnalysisFormModel()
        {
            // Each call builds a fresh analysis editor over the same project, with this class as
            // parent form and the shared feature manager.
            return new PipeBreakAnalysisEditorFormModel(m_model.ApplicationModel, m_model.Project, this, null, m_featureManager);
        }

        private static object ValueOf(IElementEditorModel aModel, string aFieldName, int aPosition)
        {
            // Reads a field at a row position of an editor model; the cast expects a definition
            // that supports positions.
            return ((IPositioningFieldDefinition)aModel.FieldDefinitionNamed(aFieldName)).GetValueAt(aPosition);
        }

        [Fact]
        public void ValidateListsWhatStopsTheAnalysis()
        {
            PipeBreakAnalysisEditorFormModel formModel = NewAnalysisFormModel();

            // The valid analysis yields no notification and no message.
            formModel.Validate();
            Assert.Empty(m_model.Project.UserNotificationManager.UserNotifications);
            Assert.Empty(m_model.Messages);

            // Clearing the representative scenario makes the second validation fail with one
            // notification and one summary message.
            m_model.DataSet.FieldTypeNamed("PipeBreakAnalysis_RepresentativeScenarioID").SetValue(0, TestModel.Analysis, 0);
            formModel.Validate();
            Assert.Equal("Analysis Analysis 1 has no representative scenario.", m_model.Project.UserNotificationManager.UserNotifications.Single().Message);
            Assert.Equal(new[] { "The validation found problems; see the user notifications." }, m_model.Messages);
            // Each Validate is bracketed by AnalysisStarted and AnalysisFinished, and the failing
            // one adds AnalysisFailed before Finished.
            Assert.Equal(new[] { ApplicationChangeType.AnalysisStarted, ApplicationChangeType.AnalysisFinished, ApplicationChangeType.AnalysisStarted,
                ApplicationChangeType.AnalysisFailed, ApplicationChangeType.AnalysisFinished }, m_changes.ToArray());
        }

        [Fact]
        public void ComputeShowsResultsInThePipeAndGroupTables()
        {
            PipeBreakAnalysisEditorFormModel formModel = NewAnalysisFormModel();
            // Called with no argument; the later check that only Base changed shows the compute
            // ran in Base.
            formModel.SetRepresentativeScenarioID();

            // With false, only this editor's analysis runs, so a single scenario change is
            // expected.
            formModel.Compute(false);

            // Cast Iron in Base: 7 breaks over 600 ft in 10 years; P-1: 4 breaks over 100 ft.
            double groupRate = 7d / (600d * 10d);
            // Weighted = 0.5 × 0.004 + 0.5 × 0.0011667 ≈ 0.0025833, and annual cost = weighted ×
            // 100 × 5000 ≈ 1291.7.
            double weighted = 0.5 * (4d / (100d * 10d)) + 0.5 * groupRate;
            Assert.Equal(new[] { TestModel.BaseScenario }, m_changedScenarios);
            // The pipe table's first row is P-1 (ID 101), so position 0 reads its results.
            Assert.Equal(101, formModel.PipeTableModel.ElementIdAt(0));
            Assert.Equal(weighted, (double)ValueOf(formModel.PipeTableModel, "PipeBreakResults_WeightedBreakRate", 0), 12);
            Assert.Equal(weighted * 100d * 5000d, (double)ValueOf(formModel.PipeTableModel, "PipeBreakResults_AnnualExpectedBreakCost", 0), 9);
            // Group results come from the list view's group collection field, whose value is
            // itself a table editor. Its row 0 is Cast Iron.
            ITableEditorModel groups = (ITableEditorModel)formModel.PipeBreakListViewModel.BindingFieldDefinitionNamed("PipeGroupCollection").Value;
            Assert.Equal(600d, ValueOf(groups, "PipeBreakGroupResults_TotalPipeLength", 0));
            Assert.Equal(groupRate, (double)ValueOf(groups, "PipeBreakGroupResults_GroupBreakRate", 0), 12);
        }

        [Fact]
        public void BatchComputeRunsEveryAnalysisInItsScenario()
        {
            PipeBreakAnalysisEditorFormModel formModel = NewAnalysisFormModel();
            // Copy(0) duplicates the first analysis and returns the copy's ID. The copy is pointed
            // at Future so the batch spans two scenarios.
            int copy = formModel.PipeBreakListViewModel.Copy(0);
            m_model.DataSet.FieldTypeNamed("PipeBreakAnalysis_RepresentativeScenarioID").SetValue(0, copy, TestModel.FutureScenario);

            // With true, every analysis runs in its own representative scenario. The order of
            // scenario events isn't fixed by the test, hence the sort.
            formModel.Compute(true);

            Assert.Equal(new[] { TestModel.BaseScenario, TestModel.FutureScenario }, m_changedScenarios.OrderBy(i => i));
            // Cast Iron in Future: P-1 and P-2, 9 breaks over 300 ft in 10 years.
            Assert.Equal(9d / 3000d, m_model.DataSet.FieldTypeNamed("PipeBreakGroupResults_GroupBreakRate").GetValue(TestModel.FutureScenario, TestModel.CastIron));
            // A successful batch shows no message.
            Assert.Empty(m_model.Messages);
        }

        [Fact]
        public void AnalysisCommandsFollowTheRepresentativeScenario()
        {
            PipeBreakAnalysisEditorFormModel formModel = NewAnalysisFormModel();
            // Future is active while the analysis' representative scenario is Base, so the
            // commands below have something to switch.
            m_model.DataSet.ActiveScenarioID = TestModel.FutureScenario;

            Assert.True(formModel.CanImport());
            // SetActiveScenario activates the representative scenario, and ResetActiveScenario
            // brings back the one that was active before.
            formModel.SetActiveScenario();
            Assert.Equal(TestModel.BaseScenario, m_model.DataSet.ActiveScenarioID);
            formModel.ResetActiveScenario();
            Assert.Equal(TestModel.FutureScenario, m_model.DataSet.ActiveScenarioID);

            // Another project made current doesn't change the scenario of this editor's analysis.
            new DomainProject(m_model.ApplicationModel, new DomainDataSet(), "Other");
            // The group editor command passes the scenario third and an event helper second. The
            // current project is then set back, and the helper reports the group form closed.
            formModel.OpenPipeGroupEditor(null);
            Assert.Equal(TestModel.BaseScenario, m_command[2]);
            m_model.ApplicationModel.CurrentProject = m_model.Project;
            ((PipeBreakGroupEventHelper)m_command[1]).NotifyPipeBreakGroupClosed();

            // With Future as representative, the pipe table lists six pipes. Position 2 is P-4,
            // which ZoomToElement reports in the feature manager's status text.
            formModel.SetRepresentativeScenarioID(TestModel.FutureScenario);
            Assert.Equal(6, formModel.PipeTableModel.Count);
            formModel.PipeTableModel.Position = 2;
            formModel.ZoomToElement();
            Assert.Equal("Centered on 104: P-4", m_featureManager.StatusText);

            // Without a representative scenario, CanImport turns false.
            m_model.DataSet.FieldTypeNamed("PipeBreakAnalysis_RepresentativeScenarioID").SetValue(0, TestModel.Analysis, 0);
            Assert.False(formModel.CanImport());
        }

        [Fact]
        public void GroupFormModelAddsPipesAndRunsTheDrawingPick()
        {
            // Opens the group editor in Base and moves to the Ductile Iron group's row.
            PipeBreakGroupEditorFormModel formModel = new PipeBreakGroupEditorFormModel(m_model.ApplicationModel, m_model.Project, m_featureManager, null, TestModel.BaseScenario);
            formModel.ListViewEditorModel.Position = formModel.ListViewEditorModel.PositionOf(TestModel.DuctileIron);

            // The pick starts with the group's pipes 104 to 106, inactive P-5 included.
            IMultipleSelectEx pick = formModel.NewMultipleSelect();
            Assert.Equal(new[] { 104, 105, 106 }, pick.SelectedIds);
            // StartSelection puts those IDs into the drawing selection and EndSelection ends it.
            // Together they raise SelectionModelStarting and then SelectionModelFinished.
            formModel.StartSelection();
            Assert.Equal(new[] { 104, 105, 106 }, m_featureManager.Selection.Single().Ids);
            formModel.EndSelection();
            Assert.Equal(new[] { ApplicationChangeType.SelectionModelStarting, ApplicationChangeType.SelectionModelFinished }, m_changes.ToArray());

            Assert.True(formModel.HasSelectionSets());
            // Adding 104 and 107 from the drawing sets the group's members: ungrouped P-7 joins
            // Ductile Iron, P-6 is left out and gets group 0, and the project turns dirty.
            formModel.AddFromDrawing(new HmIDCollection { 104, 107 }, m_model);
            Assert.True(m_model.Project.IsDirty);
            Assert.Equal(TestModel.DuctileIron, m_model.PipeValue("PipeBreak_PipeBreakGroupID", 107, TestModel.BasePipeBreak));
            Assert.Equal(0, m_model.PipeValue("PipeBreak_PipeBreakGroupID", 106, TestModel.BasePipeBreak));
        }

        [Fact]
        public void AlternativeFormModelEditsZoomsAndReportsOneAlternative()
        {
            List<int> zoomed = new List<int>();
            // The record form model builds the system record editor for an alternative through
            // this lambda.
            AlternativeRecordTableFormModelBase recordFormModel = new AlternativeRecordTableFormModelBase(m_model.Project, TestModel.FuturePipeBreak, "PipeBreak", alternative =>
                new PipeBreakSystemAlternativeRecordEditorModel("PipeBreakSystemAlternativeRecord", m_model.DataSet.AlternativeManager("PipeBreak"), m_model.Project.NumericPresentationManager,
                    m_model.ApplicationModel.DomainElementEventChannel, m_model.UndoManager, alternative, m_model.ApplicationModel, 0));
            // zoomed.Add is the zoom callback, so each element the form zooms to is recorded.
            PipeBreakAlternativeEditorFormModel formModel = new PipeBreakAlternativeEditorFormModel(m_model.ApplicationModel, recordFormModel, TestModel.FuturePipeBreak, zoomed.Add, m_featureManager, this);

            // In the Future alternative the system history length is 20, and the first table row,
            // P-1, has 6 breaks.
            Assert.Equal(20d, formModel.PipeBreakSystemEditorModel.BindingFieldDefinitionNamed("SystemLengthPipeHistory").Value);
            Assert.Equal(6, ValueOf(formModel.PipeBreakAlternativeTableModel, "PipeBreak_Breaks", 0));
            Assert.True(formModel.ZoomToElement(101));
            Assert.Equal(new[] { 101 }, zoomed);

            // ShowReport writes a file named by XtraGenericReportModel.LastReportFileName. The
            // checks look for the title, a column header, a value with two decimals and P-1's row.
            formModel.ShowReport(null);
            string report = File.ReadAllText(XtraGenericReportModel.LastReportFileName);
            Assert.Contains("Pipe Break Alternative Report: Future Pipe Break", report);
            Assert.Contains("<th>Length of Pipe History</th>", report);
            Assert.Contains("<td>20.00</td>", report);
            Assert.Contains("<tr><td>101</td><td>P-1</td><td>6</td>", report);
            // Forms the report opened are closed so none outlive the test.
            foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
            {
                form.Close();
            }
        }
    }
}
