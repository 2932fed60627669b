#region Using Directives
using System.Windows.Forms;

using Syrofen.Framework.Adapting;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

#endregion Using Directives

namespace Syrofen.Water.PipeBreak.EditorModel.Collections
{
	// This class handles getting data from the collections specific table editor
	// by translating the positions from the collection editor to specific
	// element ids that define the objects values.
	public class PipeGroupCollectionLengthFieldDefinition 
		: UnitizedDomainFieldDefinition
	{
		public PipeGroupCollectionLengthFieldDefinition(IElementEditorModel aeditormodel, 
			IField anattribute, string aname, object adefaultValue, NumericFormatter aformatter)
			: base(aeditormodel, anattribute, aname, adefaultValue, aformatter)
		{

		}

		/// <summary>
		/// Maps the row position to the group element id, so the unitized length is read from that
		/// element rather than from the position.
		/// </summary>
		protected override object GetAttributeValue(int aid) 
		{
			int groupElementID = ((PipeGroupCollectionTableEditorModel)EditorModel).GroupElementIdAt(aid);
			return (base.GetAttributeValue(groupElementID));
		}
	}
}
