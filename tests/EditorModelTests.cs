using System.Collections;
using System.Collections.Generic;
using Syrofen.Domain;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Manager;
using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Water.PipeBreak.EditorModel.Collections;
using Syrofen.Water.PipeBreak.EditorModel.Components;
using Syrofen.Water.PipeBreak.EditorModel.Domain;
using Xunit;

namespace Syrofen.Water.PipeBreak.Tests
{
    public class EditorModelTests : IMessageHandler
    {
        private readonly TestModel m_model = new TestModel();
        private readonly List<string> m_warnings = new List<string>();

        public void ShowWarning(string aMessage)
        {
            m_warnings.Add(aMessage);
        }

        private PipeBreakGroupListViewEditorModel NewGroupModel(int aRepresentativeScenarioID)
        {
            return new PipeBreakGroupListViewEditorModel(152, m_model.DataSet.SupportElementManager(152), m_model.Project.NumericPresentationManager,
                m_model.ApplicationModel.SupportElementEventChannel, m_model.UndoManager, m_model.Project, aRepresentativeScenarioID);
        }

        private PipeBreakAnalysisListViewEditorModel NewAnalysisModel()
        {
            return new PipeBreakAnalysisListViewEditorModel(m_model.DataSet.SupportElementManager(153), m_model.Project.NumericPresentationManager,
                m_model.ApplicationModel.SupportElementEventChannel, m_model.UndoManager, m_model.Project);
        }

        private static object ValueOf(IElementEditorModel aModel, string aFieldName, int aPosition)
        {
            return ((IPositioningFieldDefinition)aModel.FieldDefinitionNamed(aFieldName)).GetValueAt(aPosition);
        }

        [Fact]
        public void GroupListCreatesRenamesAndDeletesGroups()
        {
            PipeBreakGroupListViewEditorModel groups = NewGroupModel(TestModel.FutureScenario);

            int id = groups.New();

            Assert.Equal("Pipe Break Group - 1", groups.GetRowLabelAt(groups.Position));
            Assert.Equal(20d, ValueOf(groups, "PipeBreakGroup_LengthOfHistory", groups.Position));
            groups.SetRowLabelAt(groups.Position, "Steel");
            Assert.Equal("Steel", m_model.DataSet.GetLabelForDomainElementID(id));
            groups.Delete(groups.Position);
            Assert.False(m_model.DataSet.Exists(id));
            Assert.Equal(2, groups.Count);
        }

        [Fact]
        public void AddingFromASelectionSetReassignsTheGroupsPipesAndWarnsOfTakenOnes()
        {
            PipeBreakGroupListViewEditorModel groups = NewGroupModel(TestModel.BaseScenario);
            groups.Position = groups.PositionOf(TestModel.CastIron);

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

            Assert.Equal(0, m_model.PipeValue("PipeBreak_PipeBreakGroupID", TestModel.DuctileIron, TestModel.BasePipeBreak));
            Assert.Equal(TestModel.CastIron, m_model.PipeValue("PipeBreak_PipeBreakGroupID", ids[11], TestModel.BasePipeBreak));
            Assert.Single(m_warnings);
            Assert.StartsWith("More than ten pipes were taken from other pipe break groups. The first ten:\nN-1\n", m_warnings[0]);
            Assert.Contains("N-10\n", m_warnings[0]);
            Assert.DoesNotContain("N-11", m_warnings[0]);
        }
    }
}
