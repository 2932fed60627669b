// Stand-in host: the numerical engines registered with the data set, by name.
using System;
using System.Collections.Generic;

namespace Syrofen.Domain
{
    public partial class DomainDataSet
    {
        private readonly Dictionary<string, object> m_numericalEngines = new Dictionary<string, object>();

        #region Numerical engines

        /// <summary>
        /// Registers an engine under a name; a later registration under the same name replaces it.
        /// </summary>
        public void RegisterNumericalEngine(string aName, object aEngine)
        {
            m_numericalEngines[aName] = aEngine;
        }

        /// <summary>
        /// The engine registered under the name; throws when none is.
        /// </summary>
        public object NumericalEngine(string name)
        {
            object engine;
            if (!m_numericalEngines.TryGetValue(name, out engine))
            {
                throw new ArgumentException("No numerical engine named " + name);
            }
            return engine;
        }

        #endregion
    }
}
