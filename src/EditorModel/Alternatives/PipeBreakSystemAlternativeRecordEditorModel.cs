/*
 * System alternative record editor model for pipe break that exposes a single editable field,
 * SystemLengthPipeHistory, taken from the alternative's system record. Rows can be edited but not
 * added or removed. With no alternative, no field definitions are created.
 */
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Collections;
using Syrofen.Framework.EditorModel;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Support.Support;

namespace Syrofen.Water.PipeBreak.EditorModel.Alternatives
{
	public class PipeBreakSystemAlternativeRecordEditorModel : SystemAlternativeRecordEditorModelBase
	{
        #region Constructors
        public PipeBreakSystemAlternativeRecordEditorModel(string astringName, IModelingElementManager amanagerModeling, NumericPresentationManager anpm, Syrofen.Framework.Support.DomainElementEventChannel achannel, Syrofen.Framework.Support.UndoManager aundomanager, IAlternative aalternative, IApplicationModel aapplicationmodel, int aintPosition)
            : base(astringName, amanagerModeling, anpm, achannel, aundomanager, aalternative, aapplicationmodel, aintPosition)
        {
        }
		#endregion

		#region Overrides
		public override bool AllowNew
		{
			get
			{
				return false;
			}
		}

		public override bool AllowEdit
		{
			get
			{
				return true;
			}
		}

		public override bool AllowRemove
		{
			get
			{
				return false;
			}
		}
		#endregion

        protected override void InitializeFieldDefinitions()
        {
            if (this.Alternative == null)
            {
                // Without an alternative there is no system record, so the model is left with no
                // field definitions.
                return;
            }

            IField field = this.Alternative.SystemRecordField("SystemLengthPipeHistory");
            // The field must implement IEditField and IDomainField; its field type's
            // NumericFormatterName selects the numeric formatter used for units.
            this.FieldDefinitions.Add(new UnitizedDomainFieldDefinition(this, field, field.Name, (field as IEditField).DefaultValue, this.NumericPresentationManager[(field as IDomainField).FieldType.NumericFormatterName]));
        }

	}
}
