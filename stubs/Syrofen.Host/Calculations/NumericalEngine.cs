// Stand-in host: the base of a numerical engine and of its result data connection.
using Syrofen.Support.Support;

namespace Syrofen.Support.Support
{
    /// <summary>
    /// Reports the progress of a long task: what is being done and how far, 0 to 100.
    /// </summary>
    public delegate void ProgressIndicatorDelegate(string aTask, int aPercent);
}

namespace Syrofen.Calculations.Support
{
    /// <summary>
    /// Where an engine writes its results.
    /// </summary>
    public interface IResultDataConnection
    {
    }

    /// <summary>
    /// A numerical engine registered with the data set.
    /// </summary>
    public interface INumericalEngine
    {
        IResultDataConnection ResultDataConnection { get; }
        void Initialize(ProgressIndicatorDelegate progressIndicatorDelegate, bool reportProgress);
    }
}
