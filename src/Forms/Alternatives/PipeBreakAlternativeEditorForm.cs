/*
 * Edits the pipe break inputs of one alternative: a field control bound to the system history
 * length above a grid bound to the alternative's pipe table, with a row of buttons whose Tag
 * selects the action in button_Click. The form reads everything through its
 * PipeBreakAlternativeEditorFormModel; controls are built in InitializeComponent and bound to the
 * model later in InitializeBindings. After an import the form refreshes both controls so they show
 * the imported values.
 */
using System;
using System.Windows.Forms;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Framework.Windows.Forms.Grid.Components;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Framework.Windows.Forms.Support;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Application.Alternatives;
using Syrofen.Water.PipeBreak.Application.Import;
using Syrofen.Water.PipeBreak.Forms.Import;

namespace Syrofen.Water.PipeBreak.Forms.Alternatives
{
   /// <summary>
   /// The pipe break alternative editor: the alternative's system history length and its pipes'
   /// inputs, with the group editor, the report and zoom.
   /// </summary>
   public class PipeBreakAlternativeEditorForm : SyrofenForm
   {
      private FieldDefinitionControl fieldDefinitionControlSystemHistory;
      private FlexGridControl flexGridControlPipes;
      private FlowLayoutPanel panelButtons;

      #region [ Life Cycle ]

      public PipeBreakAlternativeEditorForm(SyrofenFormModel formModel) : base(formModel)
      {
         InitializeComponent();
      }

      /// <summary>
      /// The grid is docked Fill and added first: docking lays out controls from the last added to
      /// the first, so the Top and Bottom controls take their edges and the grid gets what is left.
      /// </summary>
      private void InitializeComponent()
      {
         fieldDefinitionControlSystemHistory = new FieldDefinitionControl { Dock = DockStyle.Top, Name = "fieldDefinitionControlSystemHistory", LabelWidthPercent = 40, UnitWidth = 30 };
         flexGridControlPipes = new FlexGridControl { Dock = DockStyle.Fill, Name = "flexGridControlPipes" };
         panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, Name = "panelButtons" };
         foreach (string tag in new[] { "EditPipeBreakGroup", "Import", "Report", "ZoomTo", "Close" })
         {
            Button button = new Button { Tag = tag, Name = "button" + tag, AutoSize = true };
            button.Click += button_Click;
            panelButtons.Controls.Add(button);
         }
         ClientSize = new System.Drawing.Size(900, 480);
         Controls.Add(flexGridControlPipes);
         Controls.Add(fieldDefinitionControlSystemHistory);
         Controls.Add(panelButtons);
         Name = "PipeBreakAlternativeEditorForm";
      }

      #endregion

      #region [ Initialize ]

      protected override void InitializeBindings()
      {
         PipeBreakAlternativeEditorFormModel.OwnerWindow = this;
         fieldDefinitionControlSystemHistory.FieldDefinition = PipeBreakAlternativeEditorFormModel.PipeBreakSystemEditorModel.BindingFieldDefinitionNamed("SystemLengthPipeHistory");
         flexGridControlPipes.TableModel = PipeBreakAlternativeEditorFormModel.PipeBreakAlternativeTableModel;
         InitializeHelpEx(this, FormModel.HelpId);
      }

      protected override void InitializeText()
      {
         Text = TextManager.Current["PipeBreakAlternativeEditorTitle", PipeBreakAlternativeEditorFormModel.AlternativeLabel(), PipeBreakAlternativeEditorFormModel.CurrentProjectLabel];
         foreach (Control button in panelButtons.Controls)
         {
            // The group button has its own text key; each other button's key is
            // "PipeBreakAnalysisButton" plus its tag, for example "PipeBreakAnalysisButtonImport".
            button.Text = TextManager.Current[(string)button.Tag == "EditPipeBreakGroup" ? "EditPipeBreakGroup" : "PipeBreakAnalysisButton" + button.Tag];
         }
      }

      protected override void InitializeVisually()
      {
         Icon = (System.Drawing.Icon)GraphicResourceManager.Current["pipebreakalternative"];
      }

      #endregion

      #region [ Properties ]

      private PipeBreakAlternativeEditorFormModel PipeBreakAlternativeEditorFormModel
      {
         // The as cast gives null when the form model is of another type.
         get { return FormModel as PipeBreakAlternativeEditorFormModel; }
      }

      #endregion

      #region Event Handlers of Controls

      private void button_Click(object sender, EventArgs e)
      {
         ITableEditorModel table = PipeBreakAlternativeEditorFormModel.PipeBreakAlternativeTableModel;
         switch ((string)((Control)sender).Tag)
         {
            case "EditPipeBreakGroup":
               // The group column's edit command opens the group editor.
               IFieldDefinition groupField = table.FieldDefinitionNamed("PipeBreak_PipeBreakGroupID");
               ((CommandItem)groupField.ExtraEditCommands[0]).Command.Execute();
               break;
            case "Import":
               Import();
               break;
            case "Report":
               // The model gets a text-measuring function so the report can size its text with the
               // font it uses.
               PipeBreakAlternativeEditorFormModel.ShowReport((text, font) => TextRenderer.MeasureText(text, font));
               break;
            case "ZoomTo":
               // With no current row, Position is -1, so Math.Max makes this zoom to the first
               // row's element.
               PipeBreakAlternativeEditorFormModel.ZoomToElement(table.ElementIdAt(Math.Max(table.Position, 0)));
               break;
            case "Close":
               Close();
               break;
            default:
               break;
         }
      }

      /// <summary>
      /// Imports pipe break data into this alternative with the wizard, then shows it.
      /// </summary>
      private void Import()
      {
         // A fresh wizard model serves each import; the form is disposed by using and the model
         // right after the dialog closes.
         PipeBreakWizardFormModel wizardFormModel = PipeBreakAlternativeEditorFormModel.NewPipeBreakWizardFormModel();
         using (PipeBreakWizardForm wizardForm = new PipeBreakWizardForm(wizardFormModel, 0))
         {
            FormLibrary.ShowDialog(wizardForm, this, true);
         }
         wizardFormModel.Dispose();
         // Both refreshes pick up what the wizard wrote into the alternative.
         fieldDefinitionControlSystemHistory.RefreshControls();
         flexGridControlPipes.FullRefresh();
      }

      #endregion
   }
}
