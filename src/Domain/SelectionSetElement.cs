namespace Syrofen.Water.PipeBreak.Domain 
{   
    /// <summary>
    /// A user defined grouping of Domain model elements. 
    /// </summary>
    public class SelectionSetElement
    {
        #region Class Member Variables

        private int m_intSelectionSetID;

        #endregion
        
        #region Constructors
    
        /// <summary>
        /// SelectionSetID keeps its default of 0 until it is set.
        /// </summary>
        public SelectionSetElement()
        {}

        #endregion

        #region Properties

        /// <summary>
        /// The HmID of the HmSelectionSet to which the element should be counted.
        /// </summary>
        public int SelectionSetID
        {
            get {return m_intSelectionSetID;}
            set {m_intSelectionSetID = value;}
        }

		#endregion
    }
}
