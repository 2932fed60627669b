/*
 * Drives the pipe break editor models (the group list, the analysis list, the pipe table and the
 * alternative table) against a fresh TestModel for each test. It checks what they write to the
 * data set and how changes made through one model show in another. The class is itself the message
 * handler passed to the adding calls, so warnings land in m_warnings in order and can be compared
 * whole. Group and analysis models come from NewGroupModel and NewAnalysisModel on the test
 * model's shared undo manager and support element event channel. Values are read by row position
 * through ValueOf.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syrofen.Domain;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Manager;
using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Water.PipeBreak.EditorModel.Alternatives;
using Syrofen.Water.PipeBreak.EditorModel.Collections;
using Syrofen.Water.PipeBreak.EditorModel.Components;
using Syrofen.Water.PipeBreak.EditorModel.Domain;
using Xunit;

namespace Syrofen.Water.PipeBreak.Tests
{
    public class EditorModelTests : IMessageHandler
    {
        private readonly TestModel m_model = new TestModel();
        /// <summary>
        /// Collects each warning the models raise through ShowWarning, in the order raised; it
        /// starts empty in every test.
        /// </summary>
        private readonly List<string> m_warnings = new List<string>();

        public void ShowWarning(string aMessage)
        {
            m_warnings.Add(aMessage);
        }

        /// <summary>
        /// Builds the group list model for support element type 152 with the given representative
        /// scenario; all models built here use the test model's one undo manager, so an Undo
        /// reverses an edit made through any of them.
        /// </summary>
        private PipeBreakGroupListViewEditorModel NewGroupModel(int aRepresentativeScenarioID)
        {
            return new PipeBreakGroupListViewEditorModel(152, m_model.DataSet.SupportElementManager(152), m_model.Project.NumericPresentationManager,
                m_model.ApplicationModel.SupportElementEventChannel, m_model.UndoManager, m_model.Project, aRepresentativeScenarioID);
        }

        /// <summary>
        /// Builds the analysis list model for support element type 153 on the same event channel
        /// and undo manager as the group model.
        /// </summary>
        private PipeBreakAnalysisListViewEditorModel NewAnalysisModel()
        {
            return new PipeBreakAnalysisListViewEditorModel(m_model.DataSet.SupportElementManager(153), m_model.Project.NumericPresentationManager,
                m_model.ApplicationModel.SupportElementEventChannel, m_model.UndoManager, m_model.Project);
        }

        /// <summary>
        /// Reads a field's value at a row position; the cast throws InvalidCastException for a
        /// field definition that does not implement IPositioningFieldDefinition.
        /// </summary>
        private static object ValueOf(IElementEditorModel aModel, string aFieldName, int aPosition)
        {
            return ((IPositioningFieldDefinition)aModel.FieldDefinitionNamed(aFieldName)).GetValueAt(aPosition);
        }

        [Fact]
        public void GroupListCreatesRenamesAndDeletesGroups()
        {
            PipeBreakGroupListViewEditorModel groups = NewGroupModel(TestModel.FutureScenario);

            // New returns the new group's element id and moves Position to its row, which the
            // following lines read and edit.
            int id = groups.New();

            Assert.Equal("Pipe Break Group - 1", groups.GetRowLabelAt(groups.Position));
            Assert.Equal(20d, ValueOf(groups, "PipeBreakGroup_LengthOfHistory", groups.Position));
            groups.SetRowLabelAt(groups.Position, "Steel");
            Assert.Equal("Steel", m_model.DataSet.GetLabelForDomainElementID(id));
            // The test model starts with two groups, so the count is three after New and two after
            // Delete, and Undo brings the group back with the label set just before.
            groups.Delete(groups.Position);
            Assert.False(m_model.DataSet.Exists(id));
            Assert.Equal(2, groups.Count);
            m_model.UndoManager.Undo();
            Assert.Equal("Steel", m_model.DataSet.GetLabelForDomainElementID(id));
            Assert.Equal(3, groups.Count);
        }

        [Fact]
        public void AddingFromASelectionSetReassignsTheGroupsPipesAndWarnsOfTakenOnes()
        {
            PipeBreakGroupListViewEditorModel groups = NewGroupModel(TestModel.BaseScenario);
            // Adding works on the group at the current Position, here Cast Iron.
            groups.Position = groups.PositionOf(TestModel.CastIron);

            // The set's pipes become the group's members: 101 and 102 leave Cast Iron (group 0),
            // 103 stays, 104 is taken from Ductile Iron and 107 had no group, so only P-4 is named
            // in the warning.
            groups.AddFromSelectionSet(TestModel.OldMains, this);

            foreach (int pipe in new[] { 101, 102 })
            {
                Assert.Equal(0, m_model.PipeValue("PipeBreak_PipeBreakGroupID", pipe, TestModel.BasePipeBreak));
            }
            foreach (int pipe in new[] { 103, 104, 107 })
            {
                Assert.Equal(TestModel.CastIron, m_model.PipeValue("PipeBreak_PipeBreakGroupID", pipe, TestModel.BasePipeBreak));
            }
            Assert.Equal(new[] { "These pipes were taken from another pipe break group:\nP-4\n" }, m_warnings);
        }

        [Fact]
        public void AddingMoreThanTenTakenPipesNamesTheFirstTenAndIgnoresOtherElements()
        {
            // The list starts with a group id, not a pipe, followed by eleven new pipes N-1 to
            // N-11, all first put in Ductile Iron, so ids[1] to ids[11] hold the pipes.
            HmIDCollection ids = new HmIDCollection { TestModel.DuctileIron };
            for (int i = 1; i <= 11; i++)
            {
                int pipe = m_model.DataSet.AddElement(ModelingElementType.IdahoPipe, 0, "N-" + i);
                m_model.DataSet.FieldTypeNamed("PipeBreak_PipeBreakGroupID").SetValue(TestModel.BasePipeBreak, pipe, TestModel.DuctileIron);
                ids.Add(pipe);
            }
            PipeBreakGroupListViewEditorModel groups = NewGroupModel(TestModel.BaseScenario);
            groups.Position = groups.PositionOf(TestModel.CastIron);

            groups.AddFromSelection(ids, this);

            // The group element in the list gets no group, while the last pipe, N-11 at ids[11],
            // is moved to Cast Iron.
            Assert.Equal(0, m_model.PipeValue("PipeBreak_PipeBreakGroupID", TestModel.DuctileIron, TestModel.BasePipeBreak));
            Assert.Equal(TestModel.CastIron, m_model.PipeValue("PipeBreak_PipeBreakGroupID", ids[11], TestModel.BasePipeBreak));
            // One warning is raised however many pipes are taken; it names the first ten in list
            // order, so N-11 is left out even though it was reassigned.
            Assert.Single(m_warnings);
            Assert.StartsWith("More than ten pipes were taken from other pipe break groups. The first ten:\nN-1\n", m_warnings[0]);
            Assert.Contains("N-10\n", m_warnings[0]);
            Assert.DoesNotContain("N-11", m_warnings[0]);
        }

        [Fact]
        public void GroupPipeTableSortsFiltersAndRestoresItsMembers()
        {
            PipeBreakGroupListViewEditorModel groups = NewGroupModel(TestModel.BaseScenario);
            groups.Position = groups.PositionOf(TestModel.CastIron);
            PipeBreakGroupCollectionTableEditorModel table = (PipeBreakGroupCollectionTableEditorModel)((PipeBreakGroupCollectionFieldDefinition)groups.FieldDefinitionNamed("PipeGroupCollection")).CollectionTableEditorModel;
            // Column 1 is ElementID, as the column names checked next show; the sort and filter
            // contexts below refer to it.
            ColumnDefinition id = (ColumnDefinition)table.ColumnDefinitions[1];

            Assert.Equal(new[] { "Label", "ElementID" }, ColumnNames(table));
            table.SortContext = new[] { new TableEditorSortContext(id, SortOrder.Descending) };
            table.ApplySortFilter();
            // HmIDCollection gives the row order after ApplySortFilter, here descending by id.
            Assert.Equal(new[] { 103, 102, 101 }, table.HmIDCollection);
            Assert.Equal("P-3", ValueOf(table, "Label", 0));
            table.FilterContext = new[] { new TableEditorFilterContext(id, ComparisonOperator.EqualTo, 102) };
            table.ApplySortFilter();
            Assert.Equal(new[] { 102 }, table.HmIDCollection);
            // A wider filter brings back the members the narrower one hid.
            table.FilterContext = new[] { new TableEditorFilterContext(id, ComparisonOperator.GreaterThan, 101) };
            table.ApplySortFilter();
            // The descending sort set earlier still holds while the filter changes, so 103 comes
            // before 102.
            Assert.Equal(new[] { 103, 102 }, table.HmIDCollection);
            table.SortContext = null;
            table.FilterContext = null;
            // With both contexts cleared, the table returns to its members' own order, 101 to 103.
            table.ApplySortFilter();
            Assert.Equal(new[] { 101, 102, 103 }, table.HmIDCollection);
        }

        [Fact]
        public void AnalysisListNewCopyScenarioChoicesAndAuxiliaryInputs()
        {
            PipeBreakAnalysisListViewEditorModel analyses = NewAnalysisModel();
            ChoiceDomainFieldDefinition scenario = (ChoiceDomainFieldDefinition)analyses.FieldDefinitionNamed("PipeBreakAnalysis_RepresentativeScenarioID");
            IFieldDefinition projectionPeriod = analyses.FieldDefinitionNamed("PipeBreakAnalysis_ProjectionPeriod");

            Assert.Equal(new[] { "<None>", "Base", "Future" }, ChoiceKeys(scenario.ChoicesAt(0)));
            Assert.False(projectionPeriod.IsReadOnlyAt(0));

            analyses.New();
            Assert.Equal("Pipe Break Analysis - 1", analyses.GetRowLabelAt(analyses.Position));
            // Choices and the read-only state are worked out per row: the same field definitions
            // give different answers at position 0 and at the new analysis's row.
            Assert.Equal(new[] { "<None>", "Future" }, ChoiceKeys(scenario.ChoicesAt(analyses.Position)));
            Assert.True(projectionPeriod.IsReadOnlyAt(analyses.Position));

            // Copy returns the copy's id and moves to its row, where the representative scenario
            // is 0, the interest rate 0.05 and the group rows two.
            int copy = analyses.Copy(analyses.PositionOf(TestModel.Analysis));
            Assert.Equal(0, ValueOf(analyses, "PipeBreakAnalysis_RepresentativeScenarioID", analyses.Position));
            Assert.Equal(0.05, ValueOf(analyses, "PipeBreakAnalysis_InterestRate", analyses.Position));
            Assert.Equal(2, ((PipeGroupCollectionFieldDefinition)analyses.FieldDefinitionNamed("PipeGroupCollection")).CollectionTableEditorModel.Count);
            Assert.Equal(copy, analyses.ElementId);
        }

        [Fact]
        public void AnalysisGroupRowsFollowTheGroupsAddedAndDeleted()
        {
            PipeBreakAnalysisListViewEditorModel analyses = NewAnalysisModel();
            analyses.Position = analyses.PositionOf(TestModel.Analysis);
            ITableEditorModel rows = ((PipeGroupCollectionFieldDefinition)analyses.FieldDefinitionNamed("PipeGroupCollection")).CollectionTableEditorModel;
            PipeBreakGroupListViewEditorModel groups = NewGroupModel(TestModel.BaseScenario);

            // The analysis's group rows follow group edits made through a separate group model on
            // the same data set and event channel: the new group appears as a third row with N/A
            // results, and deleting Cast Iron removes its row.
            int steel = groups.New();

            Assert.Equal(3, rows.Count);
            Assert.Equal(steel, ValueOf(rows, "PipeGroupCollection_PipeBreakGroupID", 2));
            Assert.Equal("N/A", ValueOf(rows, "PipeBreakGroupResults_GroupBreakRate", 2));
            groups.Delete(groups.PositionOf(TestModel.CastIron));
            Assert.Equal(2, rows.Count);
            Assert.Equal(TestModel.DuctileIron, ValueOf(rows, "PipeGroupCollection_PipeBreakGroupID", 0));
        }

        [Fact]
        public void PipeTableShowsTheRepresentativeScenariosActivePipesAndNoResultsYet()
        {
            PipeTableEditorModel pipes = new PipeTableEditorModel(m_model.DataSet.DomainElementManager(69), m_model.Project.NumericPresentationManager,
                m_model.ApplicationModel.DomainElementEventChannel, m_model.UndoManager, m_model.Project);
            string[] columns = { "ElementID", "Label", "IdahoPipeLengthResults_PipeUnifiedLength", "PipeBreak_Breaks", "PipeBreak_UseLocalLengthPipeHistory",
                "PipeBreak_LengthPipeHistory", "PipeBreak_PipeBreakGroupID", "PipeBreakResults_BreakRate", "PipeBreakResults_GroupBreakRate",
                "PipeBreakResults_WeightedBreakRate", "PipeBreak_CostOfBreak", "PipeBreakResults_ProjectedBreaks", "PipeBreakResults_AnnualExpectedBreakCost",
                "PipeBreakResults_PresentWorthFactor" };

            Assert.Equal(columns, ColumnNames(pipes));
            // Changing the representative scenario keeps the columns but changes the rows: in the
            // future scenario pipe 103 is not listed.
            pipes.SetRepresentativeScenarioID(TestModel.FutureScenario);

            Assert.Equal(columns, ColumnNames(pipes));
            Assert.Equal(new[] { 101, 102, 104, 105, 106, 107 }, Enumerable.Range(0, pipes.Count).Select(pipes.ElementIdAt));
            // Row labels join the element id and the label, and result columns read (N/A) where no
            // results are held.
            Assert.Equal("101 : P-1", pipes.GetRowLabelAt(0));
            Assert.Equal(6, ValueOf(pipes, "PipeBreak_Breaks", 0));
            Assert.Equal(100d, ValueOf(pipes, "IdahoPipeLengthResults_PipeUnifiedLength", 0));
            Assert.Equal("(N/A)", ValueOf(pipes, "PipeBreakResults_WeightedBreakRate", 0));
        }

        [Fact]
        public void AlternativeTableEditsTheGivenAlternativeWithLocalHistoryBehindItsFlag()
        {
            IAlternative alternative = m_model.DataSet.AlternativeManager("PipeBreak").Element(TestModel.FuturePipeBreak);
            IDomainElementManager pipes = m_model.DataSet.DomainElementManager(69);
            PipeAlternativeTableEditorModel table = new PipeAlternativeTableEditorModel(pipes, m_model.Project.NumericPresentationManager,
                m_model.ApplicationModel.DomainElementEventChannel, m_model.UndoManager, m_model.Project, alternative, null);
            // The record model is built only for its effect on the table and no reference to it is
            // kept; the checks below go through the table alone.
            new PipeBreakAlternativeRecordTableEditorModel(table, alternative, null, pipes, m_model.Project.NumericPresentationManager,
                m_model.UndoManager, m_model.ApplicationModel.DomainElementEventChannel, m_model.Project);
            IFieldDefinition localHistory = table.FieldDefinitionNamed("PipeBreak_LengthPipeHistory");

            // Row 0 is pipe 101, read from the given future alternative.
            Assert.Equal(6, ValueOf(table, "PipeBreak_Breaks", 0));
            Assert.True(localHistory.IsReadOnlyAt(0));
            ((IPositioningFieldDefinition)table.FieldDefinitionNamed("PipeBreak_UseLocalLengthPipeHistory")).SetValueAt(0, true);
            Assert.False(localHistory.IsReadOnlyAt(0));
            Assert.Equal(true, m_model.PipeValue("PipeBreak_UseLocalLengthPipeHistory", 101, TestModel.FuturePipeBreak));
            Assert.Equal(false, m_model.PipeValue("PipeBreak_UseLocalLengthPipeHistory", 101, TestModel.BasePipeBreak));
        }

        private static string[] ColumnNames(ITableEditorModel aModel)
        {
            // Names come from each column's field definition, in column order.
            return aModel.ColumnDefinitions.Cast<ColumnDefinition>().Select(c => c.FieldDefinition.Name).ToArray();
        }

        private static string[] ChoiceKeys(IList aChoices)
        {
            // Each choice must be a DictionaryEntryEx, or the cast throws; its Key is the text
            // compared.
            return aChoices.Cast<DictionaryEntryEx>().Select(c => c.Key).ToArray();
        }
    }
}
