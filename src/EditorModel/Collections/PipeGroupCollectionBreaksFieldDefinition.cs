#region Using Directives
using System.Windows.Forms;

using Syrofen.Framework.Adapting;
using Syrofen.Framework.Manager;
using Syrofen.Support.Support;

#endregion Using Directives

namespace Syrofen.Water.PipeBreak.EditorModel.Collections
{
	// This class handles getting data from the collections specific table editor
	// by translating the positions from the collection editor to specific
	// element ids that define the objects values.
	public class PipeGroupCollectionBreaksFieldDefinition
		: DomainFieldDefinition
	{
		public PipeGroupCollectionBreaksFieldDefinition(IElementEditorModel aeditormodel, 
			IField anattribute, string aname, object adefaultValue)
			: base(aeditormodel, anattribute, aname, adefaultValue)
		{

		}

		/// <summary>
		/// The incoming id is a row position in the collection editor. It is mapped to the group
		/// element id before the value is read.
		/// </summary>
		protected override object GetAttributeValue(int aid) 
		{
			int groupElementID = ((PipeGroupCollectionTableEditorModel)EditorModel).GroupElementIdAt(aid);
			return (base.GetAttributeValue(groupElementID));
		}
	}
}
