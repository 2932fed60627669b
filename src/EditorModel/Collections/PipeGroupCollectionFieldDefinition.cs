/*
 * Builds the table editor model for a pipe group collection field. The project and scenario
 * delegate given to the constructor are kept and handed, along with the field's name and number
 * formatting, to each PipeGroupCollectionTableEditorModel that NewTableEditorModelFor creates.
 */
#region Using Directives
using System;
using System.Windows.Forms;

using Syrofen.Domain;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Manager;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

using Domain = Syrofen.Water.PipeBreak.Calculations.Domain;
using ModelingObjects = Syrofen.Domain.ModelingObjects;
#endregion Using Directives

namespace Syrofen.Water.PipeBreak.EditorModel.Collections
{
	public class PipeGroupCollectionFieldDefinition
		: CollectionDomainFieldDefinition
	{
		private IDomainProject m_domainProject;
		/// <summary>
		/// Kept as a delegate, not a resolved id, and passed on unchanged to each table editor
		/// model.
		/// </summary>
		private ElementIdDelegate m_scenarioIDDelegate;

		public PipeGroupCollectionFieldDefinition(string acollectionEditorModelName, 
			Type acollectionEditorType, 
			IElementEditorModel aeditormodel, 
			NumericPresentationManager anpm, 
			IField acollectionField, 
			string aname, 
			object aobjectDefaultValue,
			IDomainProject domainProject,
			ElementIdDelegate scenarioIDDelegate)
			: base(acollectionEditorModelName, acollectionEditorType, aeditormodel, anpm, acollectionField, aname, aobjectDefaultValue)
		{
			m_domainProject = domainProject;
			m_scenarioIDDelegate = scenarioIDDelegate;
		}

		protected override ITableEditorModel NewTableEditorModelFor(object acollection)
		{
			// A new model is built on every call. The collection must be an
			// ICollectionFieldListManager, or the cast throws InvalidCastException.
			return (new PipeGroupCollectionTableEditorModel((ICollectionFieldListManager)acollection, Name, NumericPresentationManager, DomainProject, ScenarioIDDelegate));
		}

		private IDomainProject DomainProject { get { return (m_domainProject); } }

		private ElementIdDelegate ScenarioIDDelegate { get { return (m_scenarioIDDelegate); } }
	}
}
