/*
 * Table editor model for pipe break alternative records that also acts as a report editor model.
 * NewReportGenerator builds a generator holding one table section titled from the table label, the
 * element ID and the alternative's label, with this model as the section's source. Element results
 * sections and report field definitions come back empty, and Name doubles as the generator name
 * and report type key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.EditorModel;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.EditorModel;
using Syrofen.Framework.Windows.Forms.XtraReports.Support;
using Syrofen.Support.Support;

namespace Syrofen.Water.PipeBreak.EditorModel.Alternatives
{
	public class PipeBreakAlternativeRecordTableEditorModel : AlternativeRecordTableEditorModelBase, IReportEditorModelEx, IReportEditorModel
	{
		#region Constructors
        public PipeBreakAlternativeRecordTableEditorModel(ITableEditorModel tableEditorModel, IAlternative alternative, IDomainElementType domainElementType, IModelingElementManager manager, NumericPresentationManager numericPresentationManager, UndoManager undoManager, DomainElementEventChannel domainEventChannel, IDomainProject project)
            : base(tableEditorModel, alternative, domainElementType, manager, numericPresentationManager, undoManager, domainEventChannel, project)
        {
        }
		#endregion

		#region IReportEditorModel Members

		public IReportGenerator NewReportGenerator(int elementId)
		{
			// The element ID is treated as an alternative ID; its label is read from the
			// Alternative Label field.
			IField labelField = Manager.DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Alternative, 0);
			string alternativeLabel = (string)labelField.GetValue(elementId);
            // The title is localized text filled with the table label, the ID in invariant-culture
            // digits and the alternative label, then passed through TextManager.Anglicize.
            string title = TextManager.Anglicize(TextManager.Current["AlternativeEditorModelLabel", Label, elementId.ToString(CultureInfo.InvariantCulture), alternativeLabel]);

			IReportGenerator reportGenerator = new XtraReportGenerator(Name, title, elementId);
			// The section receives this model, so the table in the report is drawn from this
			// editor model.
			ITableReportSection alternativeReportSection = new XtraReportCollectionSection(Name, title, reportGenerator, this);

			// Layout flags: no page break, not a flex table, with borders, widths in characters, a
			// displayed group header and wrapped table.
			alternativeReportSection.AddPageBreak = false;
			alternativeReportSection.IsFlexTable = false;
			alternativeReportSection.UseBorders = true;
			alternativeReportSection.UseColumnWidthInCharacters = true;
			alternativeReportSection.UseGroupHeader = true;
			alternativeReportSection.WrapTable = true;
			alternativeReportSection.DisplayGroupHeader = true;
			// The generator returned holds just this one section.
			reportGenerator.ReportSections.Add(alternativeReportSection);

			return reportGenerator;
		}

        public ReportSectionCollection NewElementResultsReportSection(HmIDCollection ids)
        {
            // No element results sections are produced; callers get an empty collection.
            return new ReportSectionCollection();
        }

    	public System.Collections.IList ReportFieldDefinitions()
		{
			// No report field definitions; a new empty list on each call.
			return new ArrayList();
		}
		#endregion

		#region IReportEditorModel Member

		public string ElementLabel
		{
			get
			{
				return Label;
			}
		}

		public string Name
		{
			get
			{
				// Also returned by ReportTypeKey and used as the report generator name.
				return "PipeBreak";
			}
		}

		public string ReportTypeKey
		{
			get
			{
				return Name;
			}
		}

		#endregion
	}
}
