/*
 * Runs the pipe break numerical engine against the shared test model and reads its results back
 * through the data set's field types. The constructor registers and initializes the engine, so
 * each test only runs or validates the one analysis and then checks the values written. Results
 * cover group totals and rates, per-pipe rates, projections and costs for the analysis'
 * representative scenario, with NaN marking pipes and scenarios that got no result. Support values
 * changed between runs show how interest rate, auxiliary results, representative scenario and
 * history length change the output and the errors and warnings thrown.
 */
using System;
using System.Linq;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Water.PipeBreak.Calculations.CalculationEngine;
using Syrofen.Water.PipeBreak.Calculations.Domain;
using Xunit;

namespace Syrofen.Water.PipeBreak.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts from a fresh TestModel and
    /// a freshly registered engine.
    /// </summary>
    public class EngineTests
    {
        private readonly TestModel m_model = new TestModel();
        private readonly IPipeBreakAnalysisNumericalEngine m_engine;

        public EngineTests()
        {
            // As the host registers it and the analysis editor fetches it.
            m_model.DataSet.RegisterNumericalEngine("PipeBreakNumericalEngine", new PipeBreakAnalysisNumericalEngine(m_model.DataSet));
            m_engine = (IPipeBreakAnalysisNumericalEngine)m_model.DataSet.NumericalEngine("PipeBreakNumericalEngine");
            // The engine is initialized, with null and true, before any Run or Validate, and all
            // its results are closed so each test sees only what its own runs write.
            m_engine.Initialize(null, true);
            ((IPipeBreakAnalysisResultDataConnection)m_engine.ResultDataConnection).CloseAllResults();
        }

        /// <summary>
        /// Reads a result for one element in one scenario, Base by default. The unboxing cast
        /// expects a double, and elements with no result read back as NaN.
        /// </summary>
        private double Result(string aFieldName, int aElementID, int aScenarioID = TestModel.BaseScenario)
        {
            return (double)m_model.DataSet.FieldTypeNamed(aFieldName).GetValue(aScenarioID, aElementID);
        }

        /// <summary>
        /// Writes an input with 0 as the first SetValue argument, where Result passes a scenario
        /// ID. Later runs and validations pick these analysis and group values up.
        /// </summary>
        private void SetSupportValue(string aFieldName, int aId, object aValue)
        {
            m_model.DataSet.FieldTypeNamed(aFieldName).SetValue(0, aId, aValue);
        }

        [Fact]
        public void RunWritesTheGroupAndPipeResultsOfTheRepresentativeScenario()
        {
            // One run of the analysis writes results for its representative scenario, Base here,
            // which the asserts below read back.
            m_engine.Run(new ModelingElementCollection { new ModelingElement(TestModel.Analysis) });

            // Cast Iron in Base: P-1, P-2, P-3 active; 100 + 200 + 300 long, 4 + 2 + 1 breaks, 10 years.
            double groupRate = 7d / (600d * 10d);
            // Group rate is breaks over length times years: 7 / (600 × 10) ≈ 0.0011667.
            Assert.Equal(600d, Result("PipeBreakGroupResults_TotalPipeLength", TestModel.CastIron));
            Assert.Equal(7d, Result("PipeBreakGroupResults_TotalNumberOfBreaks", TestModel.CastIron));
            Assert.Equal(groupRate, Result("PipeBreakGroupResults_GroupBreakRate", TestModel.CastIron), 12);
            // Ductile Iron: P-5 is inactive, so P-4 and P-6: 550 long, 5 breaks, 8 years.
            Assert.Equal(5d / (550d * 8d), Result("PipeBreakGroupResults_GroupBreakRate", TestModel.DuctileIron), 12);

            // P-1: 4 breaks on 100 over the group's 10 years; weight 0.5, 20 years at 5 %, 5000 a break.
            double weighted = 0.5 * 0.004 + 0.5 * groupRate;
            // The weighted rate blends P-1's own 4 / (100 × 10) = 0.004 with the group's 0.0011667
            // half each, ≈ 0.0025833. Growth 1.05^20 ≈ 2.6533 gives a present worth factor of (g −
            // 1) / (0.05 g) ≈ 12.462.
            double growth = Math.Pow(1.05, 20);
            Assert.Equal(0.004, Result("PipeBreakResults_BreakRate", 101), 12);
            Assert.Equal(groupRate, Result("PipeBreakResults_GroupBreakRate", 101), 12);
            Assert.Equal(weighted, Result("PipeBreakResults_WeightedBreakRate", 101), 12);
            // Projected breaks are weighted × 100 × 20 ≈ 5.1667, and annual cost is weighted × 100
            // × 5000 ≈ 1291.7.
            Assert.Equal(weighted * 100 * 20, Result("PipeBreakResults_ProjectedBreaks", 101), 9);
            Assert.Equal(weighted * 100 * 5000, Result("PipeBreakResults_AnnualExpectedBreakCost", 101), 9);
            Assert.Equal((growth - 1) / (0.05 * growth), Result("PipeBreakResults_PresentWorthFactor", 101), 9);
            // P-2 uses its local 5 years: 2 / (200 * 5).
            Assert.Equal(0.002, Result("PipeBreakResults_BreakRate", 102), 12);
            // Inactive P-5, ungrouped P-7 and the other scenario get no results.
            Assert.True(double.IsNaN(Result("PipeBreakResults_BreakRate", 105)));
            Assert.True(double.IsNaN(Result("PipeBreakResults_WeightedBreakRate", 107)));
            Assert.True(double.IsNaN(Result("PipeBreakResults_BreakRate", 101, TestModel.FutureScenario)));

            // At 0 % the factor is n; without auxiliary results a new run leaves them NaN.
            SetSupportValue("PipeBreakAnalysis_InterestRate", TestModel.Analysis, 0d);
            // At 0 % the formula used for 5 % gives 0 / 0, so the expected factor is the 20 years
            // themselves.
            m_engine.Run(new ModelingElementCollection { new ModelingElement(TestModel.Analysis) });
            Assert.Equal(20d, Result("PipeBreakResults_PresentWorthFactor", 101));
            SetSupportValue("PipeBreakAnalysis_ComputeAuxiliaryResults", TestModel.Analysis, false);
            // The second run rewrites the auxiliary fields instead of leaving the earlier values,
            // while the weighted rate is still written.
            m_engine.Run(new ModelingElementCollection { new ModelingElement(TestModel.Analysis) });
            Assert.True(double.IsNaN(Result("PipeBreakResults_ProjectedBreaks", 101)));
            Assert.Equal(weighted, Result("PipeBreakResults_WeightedBreakRate", 101), 12);
        }

        [Fact]
        public void ValidateFailsWithoutRepresentativeScenarioOrActiveGroup()
        {
            IModelingElement analysis = new ModelingElement(TestModel.Analysis);
            // A representative scenario ID of 0 counts as none. Validate throws a fatal error with
            // exactly one notification, which names the analysis by its label.
            SetSupportValue("PipeBreakAnalysis_RepresentativeScenarioID", TestModel.Analysis, 0);
            EngineFatalErrorException fatal = Assert.Throws<EngineFatalErrorException>(() => m_engine.Validate(analysis));
            Assert.Equal("Analysis Analysis 1 has no representative scenario.", Assert.Single(fatal.UserNotifications).Message);

            SetSupportValue("PipeBreakAnalysis_RepresentativeScenarioID", TestModel.Analysis, TestModel.BaseScenario);
            // Group rows live in a collection field on the analysis. Every row's IsActive flag is
            // cleared so no group stays active.
            ICollectionFieldListManager rows = (ICollectionFieldListManager)m_model.DataSet.Field("PipeGroupCollection").GetValue(TestModel.Analysis);
            for (int row = 0; row < rows.Count; row++)
            {
                ((IEditField)rows.Field("PipeGroupCollection_IsActive")).SetValue(row, false);
            }
            // Run rejects this case as Validate does, with one error-level notification, and P-1
            // gets no result.
            fatal = Assert.Throws<EngineFatalErrorException>(() => m_engine.Run(new ModelingElementCollection { analysis }));
            Assert.Equal(UserNotificationLevel.Error, Assert.Single(fatal.UserNotifications).Level);
            Assert.Contains("no active pipe break group", fatal.Message);
            Assert.True(double.IsNaN(Result("PipeBreakResults_BreakRate", 101)));
        }

        [Fact]
        public void ZeroHistoryGivesWarningsAndNaNRates()
        {
            SetSupportValue("PipeBreakGroup_LengthOfHistory", TestModel.DuctileIron, 0d);
            // P-1 is switched to its local history, whose length the warning reports as zero,
            // adding a pipe warning after the group one.
            m_model.DataSet.FieldTypeNamed("PipeBreak_UseLocalLengthPipeHistory").SetValue(TestModel.BasePipeBreak, 101, true);

            // Warnings don't stop the run. Results are written, and the exception carries the
            // Ductile Iron group notice first and P-1's second.
            EngineWarningsException warnings = Assert.Throws<EngineWarningsException>(() => m_engine.Run(new ModelingElementCollection { new ModelingElement(TestModel.Analysis) }));

            Assert.Equal(new[] { TestModel.DuctileIron, 101 }, warnings.UserNotifications.Select(n => n.ElementId));
            Assert.Equal("Pipe P-1 uses a local length of pipe history of zero.", warnings.UserNotifications[1].Message);
            // P-4 belongs to Ductile Iron, whose zero history leaves the group rate NaN. P-2 keeps
            // its own 5 years: 2 / (200 × 5) = 0.002.
            Assert.True(double.IsNaN(Result("PipeBreakResults_GroupBreakRate", 104)));
            Assert.Equal(0.002, Result("PipeBreakResults_BreakRate", 102), 12);
        }
    }
}
