/*
 * A fixed-size dialog with one field control and OK and Cancel buttons. The field control edits
 * the selection set field of the form model's editor model, and the window and button captions
 * come from the text manager.
 */
using System;
using System.Windows.Forms;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Windows.Forms;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Application.Components;

namespace Syrofen.Water.PipeBreak.Forms.Components
{
   /// <summary>
   /// Picks one selection set: the choice of the SelectionSetEditorModel, then OK or Cancel.
   /// </summary>
   public class SelectionSetEditorForm : SyrofenForm
   {
      private FieldDefinitionControl fieldDefinitionControlSelectionSet;
      private Button buttonOK;
      private Button buttonCancel;

      #region [ Life Cycle ]

      public SelectionSetEditorForm(SyrofenFormModel formModel) : base(formModel)
      {
         InitializeComponent();
      }

      /// <summary>
      /// Each button's DialogResult closes the dialog with OK or Cancel without a Click handler.
      /// AcceptButton and CancelButton map Enter and Escape to those buttons.
      /// </summary>
      private void InitializeComponent()
      {
         fieldDefinitionControlSelectionSet = new FieldDefinitionControl { Dock = DockStyle.Top, Name = "fieldDefinitionControlSelectionSet", LabelWidthPercent = 40 };
         buttonOK = new Button { Name = "buttonOK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new System.Drawing.Point(146, 44) };
         buttonCancel = new Button { Name = "buttonCancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new System.Drawing.Point(227, 44) };
         ClientSize = new System.Drawing.Size(310, 76);
         Controls.Add(buttonOK);
         Controls.Add(buttonCancel);
         Controls.Add(fieldDefinitionControlSelectionSet);
         AcceptButton = buttonOK;
         CancelButton = buttonCancel;
         FormBorderStyle = FormBorderStyle.FixedDialog;
         MinimizeBox = false;
         MaximizeBox = false;
         Name = "SelectionSetEditorForm";
      }

      #endregion

      #region [ Initialize ]

      protected override void InitializeBindings()
      {
         // The control is bound to the editor model's SelectionSetID field, so the chosen set is
         // held by that model and not by this form.
         fieldDefinitionControlSelectionSet.FieldDefinition = SelectionSetEditorFormModel.SelectionSetEditorModel.BindingFieldDefinitionNamed("SelectionSetID");
         InitializeHelpEx(this, FormModel.HelpId);
      }

      protected override void InitializeText()
      {
         Text = TextManager.Current["SelectionSetEditorTitle"];
         buttonOK.Text = TextManager.Current["OK"];
         buttonCancel.Text = TextManager.Current["Cancel"];
      }

      #endregion

      #region [ Properties ]

      private SelectionSetEditorFormModel SelectionSetEditorFormModel
      {
         // The as cast gives null when the form model is of another type, and InitializeBindings
         // then fails with a NullReferenceException.
         get { return FormModel as SelectionSetEditorFormModel; }
      }

      #endregion
   }
}
