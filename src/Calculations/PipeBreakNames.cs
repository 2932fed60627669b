using System.ComponentModel;

namespace Syrofen.Water.PipeBreak.Calculations
{
	/// <summary>
	/// The element type ids of the module's domain elements.
	/// </summary>
	public enum PipeBreakElementType
	{
		IdahoPipe = 69
	}

	/// <summary>
	/// The element type ids of the module's support elements.
	/// </summary>
	public enum SupportElementType
	{
		IdahoPipeGroup = 152
	}

	/// <summary>
	/// The names of the alternative types the module reads.
	/// </summary>
	public static class AlternativeNames
	{
		public static class AlternativeType
		{
			public const string PipeBreak = "PipeBreak";
			public const string HMIActiveTopology = "HMIActiveTopology";
		}
	}

	/// <summary>
	/// The pipe break input fields of a pipe, stored in its PipeBreak alternative. The host makes
	/// the field name from the alternative type and the designator, or its description when it
	/// has one.
	/// </summary>
	public static class PipeBreakDomainElement
	{
		public enum FieldDesignator
		{
			Breaks,
			CostOfBreak,
			[Description("LengthPipeHistory")]
			LocalLengthPipeHistory,
			PipeBreakGroupID,
			UseLocalLengthPipeHistory
		}
	}

	/// <summary>
	/// The per-pipe results of the pipe break engine, one value per (scenario, pipe).
	/// </summary>
	public static class PipeBreakResults
	{
		public const string Name = "PipeBreakResults";

		public enum FieldDesignator
		{
			BreakRate,
			GroupBreakRate,
			WeightedBreakRate,
			ProjectedBreaks,
			AnnualExpectedBreakCost,
			PresentWorthFactor
		}

		/// <summary>
		/// The result field's name: "PipeBreakResults_" and the designator.
		/// </summary>
		public static string FieldName(FieldDesignator designator)
		{
			return Name + "_" + designator;
		}
	}

	/// <summary>
	/// The host's pipe length result, one value per (scenario, pipe).
	/// </summary>
	public static class Idaho_Pipe_LengthResults
	{
		public const string Name = "IdahoPipeLengthResults";

		public enum FieldDesignator
		{
			Pipe_UnifiedLength
		}
	}
}
