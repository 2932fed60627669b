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

namespace Syrofen.Calculations.Support
{
    using System.Collections.Generic;
    using Syrofen.Domain;

    /// <summary>
    /// A result data connection over the data set's result fields, one value a (scenario,
    /// element) pair.
    /// </summary>
    public abstract class ResultDataConnectionBase : IResultDataConnection
    {
        private readonly DomainDataSet m_domainDataSet;

        protected ResultDataConnectionBase(IDomainDataSet aDomainDataSet)
        {
            m_domainDataSet = (DomainDataSet)aDomainDataSet;
        }

        /// <summary>
        /// Removes every value of the result field in the scenario.
        /// </summary>
        protected void ClearResults(string aFieldName, int aScenarioID)
        {
            FieldType fieldType = m_domainDataSet.FieldTypeNamed(aFieldName);
            List<int> ids = new List<int>();
            foreach (KeyValuePair<long, object> stored in fieldType.StoredValues())
            {
                if (FieldType.ContextOf(stored.Key) == aScenarioID)
                {
                    ids.Add(FieldType.IdOf(stored.Key));
                }
            }
            foreach (int id in ids)
            {
                fieldType.ClearValue(aScenarioID, id);
            }
        }

        protected void WriteResult(string aFieldName, int aScenarioID, int aElementID, double aValue)
        {
            m_domainDataSet.FieldTypeNamed(aFieldName).SetValue(aScenarioID, aElementID, aValue);
        }
    }
}
