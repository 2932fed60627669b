// Stand-in host: a modeling element handed to an engine, and a list of them.
using System.Collections.Generic;

namespace Syrofen.Domain
{
    public interface IModelingElement
    {
        int Id { get; }
    }

    /// <summary>
    /// An element of the data set, known by its id; made with its data set, it also tells its
    /// type and label.
    /// </summary>
    public partial class ModelingElement : IModelingElement
    {
        public ModelingElement(int aId)
        {
            Id = aId;
        }

        public int Id { get; private set; }
    }

    public class ModelingElementCollection : List<IModelingElement>
    {
        /// <summary>
        /// The element at an index, as the domain element it is in the collections of a sync.
        /// </summary>
        public new IDomainElement this[int aIndex]
        {
            get { return (IDomainElement)base[aIndex]; }
        }
    }
}
