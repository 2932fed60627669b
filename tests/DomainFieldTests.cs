/*
 * Checks the pipe break group fields against a TestModel built fresh for each test, since xUnit
 * makes a new instance of the class for every test. The group collection field reads and writes
 * the pipes of a group in the data set's active scenario and records its writes on the undo
 * manager. The length and breaks fields take their scenario from an ElementIdDelegate instead. The
 * label and ID fields are built over a given list of groups. Expected ids and values follow the
 * test model's pipes 101 to 107 and its Cast Iron and Ductile Iron groups.
 */
using Syrofen.Domain;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Domain;
using Xunit;

namespace Syrofen.Water.PipeBreak.Tests
{
    public class DomainFieldTests
    {
        private readonly TestModel m_model = new TestModel();

        [Fact]
        public void GroupCollectionFieldListsTheGroupsPipesInTheActiveScenario()
        {
            PipeBreakGroupCollectionField field = new PipeBreakGroupCollectionField(m_model.DataSet, m_model.UndoManager);

            Assert.Equal(new[] { 101, 102, 103 }, (HmIDCollection)field.GetValue(TestModel.CastIron));
            // Only the active scenario changes between the two reads, and that alone drops pipe
            // 103 from Cast Iron.
            m_model.DataSet.ActiveScenarioID = TestModel.FutureScenario;
            Assert.Equal(new[] { 101, 102 }, (HmIDCollection)field.GetValue(TestModel.CastIron));
        }

        [Fact]
        public void GroupCollectionFieldAssignsTheGroupAsOneUndoStep()
        {
            PipeBreakGroupCollectionField field = new PipeBreakGroupCollectionField(m_model.DataSet, m_model.UndoManager);

            // Setting the value adds the given pipes to the group rather than replacing its
            // members, so Cast Iron keeps 101 to 103 and gains 104 and 107.
            field.SetValue(TestModel.CastIron, new HmIDCollection(new[] { 104, 107 }));

            Assert.Equal(new[] { 101, 102, 103, 104, 107 }, (HmIDCollection)field.GetValue(TestModel.CastIron));
            // Both reassignments form a single undo step, and one Undo puts each pipe back where
            // it was: 104 to Ductile Iron, 107 to no group (0).
            Assert.Equal(1, m_model.UndoManager.Count);
            Assert.Equal("Edit pipes of group 201 (Cast Iron)", m_model.UndoManager.UndoLabel);
            m_model.UndoManager.Undo();
            Assert.Equal(TestModel.DuctileIron, m_model.PipeValue("PipeBreak_PipeBreakGroupID", 104, TestModel.BasePipeBreak));
            Assert.Equal(0, m_model.PipeValue("PipeBreak_PipeBreakGroupID", 107, TestModel.BasePipeBreak));
        }

        [Fact]
        public void GroupLengthAndBreaksSumTheActivePipesOfTheDelegatesScenario()
        {
            // The delegate, not the data set's active scenario, picks the scenario that the length
            // and breaks fields read.
            ElementIdDelegate future = () => TestModel.FutureScenario;
            PipeGroupCollectionLengthField length = new PipeGroupCollectionLengthField(m_model.DataSet, future);
            PipeGroupCollectionBreaksField breaks = new PipeGroupCollectionBreaksField(m_model.DataSet, future);

            // Future: P-3 moves to Ductile Iron but is inactive there; P-6 is in no group.
            Assert.Equal(150d, length.GetDoubleValue(TestModel.DuctileIron));
            Assert.Equal(1, breaks.GetValue(TestModel.DuctileIron));
            // Reading the future values leaves the active scenario at the base.
            Assert.Equal(TestModel.BaseScenario, m_model.DataSet.ScenarioManager.ActiveScenarioID);

            ElementIdDelegate baseScenario = () => TestModel.BaseScenario;
            Assert.Equal(100d + 200d + 300d, new PipeGroupCollectionLengthField(m_model.DataSet, baseScenario).GetValue(TestModel.CastIron));
            // Base: P-5 of Ductile Iron is inactive.
            Assert.Equal(3 + 2, new PipeGroupCollectionBreaksField(m_model.DataSet, baseScenario).GetValue(TestModel.DuctileIron));
        }

        [Fact]
        public void LabelAndIdColumnsReadTheListedElements()
        {
            HmIDCollection groups = new HmIDCollection(new[] { TestModel.CastIron, TestModel.DuctileIron });
            PipeBreakGroupCollectionLabelField label = new PipeBreakGroupCollectionLabelField(m_model.DataSet, groups);
            PipeBreakGroupCollectionIDField id = new PipeBreakGroupCollectionIDField(m_model.DataSet, groups);

            Assert.Equal("Ductile Iron", label.GetValue(TestModel.DuctileIron));
            Assert.Equal("Cast Iron", label.GetValues()[TestModel.CastIron]);
            Assert.Equal(TestModel.DuctileIron, id.GetValue(TestModel.DuctileIron));
            label.SetValue(TestModel.CastIron, "Renamed");
            // Setting a value through the label field leaves the element's label unchanged.
            Assert.Equal("Cast Iron", label.GetValue(TestModel.CastIron));
        }
    }
}
