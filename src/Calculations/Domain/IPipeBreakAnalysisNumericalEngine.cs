using Syrofen.Calculations.Support;
using Syrofen.Domain;

namespace Syrofen.Water.PipeBreak.Calculations.Domain
{
	/// <summary>
	/// The pipe break engine as the analysis editor uses it: validates one analysis, or runs a
	/// list of them and writes their results.
	/// </summary>
	public interface IPipeBreakAnalysisNumericalEngine : INumericalEngine
	{
		/// <summary>
		/// Throws EngineFatalErrorException when the analysis cannot run and
		/// EngineWarningsException when it can but has warnings.
		/// </summary>
		void Validate(IModelingElement analysis);

		/// <summary>
		/// Validates each analysis and writes the results of each one that can run. Throws
		/// EngineFatalErrorException when any could not run, else EngineWarningsException when
		/// any had warnings, with the notifications of all of them.
		/// </summary>
		void Run(ModelingElementCollection analyses);
	}

	/// <summary>
	/// Where the pipe break engine writes its results.
	/// </summary>
	public interface IPipeBreakAnalysisResultDataConnection : IResultDataConnection
	{
		/// <summary>
		/// Closes the results open for writing; the values written stay readable.
		/// </summary>
		void CloseAllResults();
	}
}
