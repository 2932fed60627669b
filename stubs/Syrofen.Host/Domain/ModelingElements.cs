// Stand-in host: a modeling element handed to an engine, and a list of them.
using System.Collections.Generic;

namespace Syrofen.Domain
{
    public interface IModelingElement
    {
        int Id { get; }
    }

    /// <summary>
    /// An element of the data set, known by its id.
    /// </summary>
    public class ModelingElement : IModelingElement
    {
        public ModelingElement(int aId)
        {
            Id = aId;
        }

        public int Id { get; private set; }
    }

    public class ModelingElementCollection : List<IModelingElement>
    {
    }
}
