/*
 * Edits pipe break analyses: a list of analyses on the left, and on the right the current
 * analysis's properties, its group rows, its pipe table and the command buttons. The list view
 * model drives the right side: a position change or an item change calls RefreshBoundControls,
 * which rebinds the group grid to the current analysis, updates the representative scenario and
 * enables the buttons. Compute makes the analysis's scenario active for the duration of the run
 * and restores the previous state in a finally block. Pending list edits are committed when the
 * form closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Windows.Forms;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Framework.Windows.Forms.Grid.Components;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Framework.Windows.Forms.Support;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Application.Components;
using Syrofen.Water.PipeBreak.Application.Import;
using Syrofen.Water.PipeBreak.Forms.Import;

namespace Syrofen.Water.PipeBreak.Forms.Components
{
   /// <summary>
   /// The pipe break analysis editor: the analyses, the current one's properties and group
   /// rows, its pipes with their results, and the commands that validate and compute.
   /// </summary>
   public class PipeBreakAnalysisEditorForm : SyrofenForm
   {
      /// <summary>
      /// The order here is the top-to-bottom order of the property controls and the index shared
      /// with fieldDefinitionControls; each entry is also the field name bound in
      /// InitializeBindings, and the panel height allows 24 pixels per entry.
      /// </summary>
      private static readonly string[] PropertyNames = { "Notes", "PipeBreakAnalysis_RepresentativeScenarioID", "PipeBreakAnalysis_PipeBreakWeight",
         "PipeBreakAnalysis_ComputeAuxiliaryResults", "PipeBreakAnalysis_ProjectionPeriod", "PipeBreakAnalysis_InterestRate" };

      private SplitContainer splitContainerAnalysis;
      private ToolStrip toolStripAnalysis;
      private ListViewControlEx listViewControlAnalysis;
      private Panel panelProperties;
      private FieldDefinitionControl[] fieldDefinitionControls;
      private FlexGridControl flexGridControlGroups;
      private FlexGridControl flexGridControlPipes;
      private FlowLayoutPanel panelButtons;

      #region [ Life Cycle ]

      public PipeBreakAnalysisEditorForm(SyrofenFormModel formModel) : base(formModel)
      {
         InitializeComponent();
      }

      /// <summary>
      /// Docking lays out controls from the last added to the first, so the reverse loop puts
      /// PropertyNames[0] at the top of the panel; in Panel2 the pipe grid is added first to fill
      /// the space left after the properties, the group grid and the buttons. A delete in the list
      /// is cancelled when the user answers No to the confirmation box.
      /// </summary>
      private void InitializeComponent()
      {
         splitContainerAnalysis = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1, Name = "splitContainerAnalysis" };
         toolStripAnalysis = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, LayoutStyle = ToolStripLayoutStyle.Flow, Name = "toolStripAnalysis" };
         foreach (string tag in new[] { "New", "Duplicate", "Delete", "Rename" })
         {
            toolStripAnalysis.Items.Add(new ToolStripButton { Tag = tag, Name = "toolStripButton" + tag, DisplayStyle = ToolStripItemDisplayStyle.Text });
         }
         toolStripAnalysis.ItemClicked += toolStripAnalysis_ItemClicked;
         listViewControlAnalysis = new ListViewControlEx { Dock = DockStyle.Fill, Name = "listViewControlAnalysis" };
         listViewControlAnalysis.PositionChanged += listViewControlAnalysis_PositionChanged;
         listViewControlAnalysis.ConfirmDeleteRequested += (s, e) => e.Cancel = (MessageBoxLibrary.ShowDeleteUndoConfirmationResponseMessageBox(this) == DialogResult.No);
         splitContainerAnalysis.Panel1.Controls.Add(listViewControlAnalysis);
         splitContainerAnalysis.Panel1.Controls.Add(toolStripAnalysis);

         panelProperties = new Panel { Dock = DockStyle.Top, Height = 24 * PropertyNames.Length, Name = "panelProperties" };
         fieldDefinitionControls = new FieldDefinitionControl[PropertyNames.Length];
         for (int i = PropertyNames.Length - 1; i >= 0; i--)
         {
            fieldDefinitionControls[i] = new FieldDefinitionControl { Dock = DockStyle.Top, Name = "fieldDefinitionControl" + PropertyNames[i], LabelWidthPercent = 40, UnitWidth = 30 };
            panelProperties.Controls.Add(fieldDefinitionControls[i]);
         }
         flexGridControlGroups = new FlexGridControl { Dock = DockStyle.Top, Height = 110, Name = "flexGridControlGroups" };
         flexGridControlPipes = new FlexGridControl { Dock = DockStyle.Fill, Name = "flexGridControlPipes" };
         panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, Name = "panelButtons" };
         foreach (string tag in new[] { "Validate", "Compute", "BatchCompute", "PipeBreakGroups", "Import", "ZoomTo", "Close" })
         {
            Button button = new Button { Tag = tag, Name = "button" + tag, AutoSize = true };
            button.Click += button_Click;
            panelButtons.Controls.Add(button);
         }
         splitContainerAnalysis.Panel2.Controls.Add(flexGridControlPipes);
         splitContainerAnalysis.Panel2.Controls.Add(flexGridControlGroups);
         splitContainerAnalysis.Panel2.Controls.Add(panelProperties);
         splitContainerAnalysis.Panel2.Controls.Add(panelButtons);
         ClientSize = new System.Drawing.Size(980, 560);
         Controls.Add(splitContainerAnalysis);
         splitContainerAnalysis.SplitterDistance = 180;
         Name = "PipeBreakAnalysisEditorForm";
      }

      #endregion

      #region [ Initialize ]

      /// <summary>
      /// This subscription is paired with the removal in DisposeEvents so the list view model does
      /// not keep the form alive.
      /// </summary>
      protected override void InitializeEvents()
      {
         PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel.ItemsChanged += PipeBreakListViewModel_ItemsChanged;
      }

      protected override void DisposeEvents()
      {
         PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel.ItemsChanged -= PipeBreakListViewModel_ItemsChanged;
      }

      /// <summary>
      /// Each control is bound by the same index as its name in PropertyNames. The closing refresh
      /// sets the group grid and the button states for the list's starting position.
      /// </summary>
      protected override void InitializeBindings()
      {
         for (int i = 0; i < PropertyNames.Length; i++)
         {
            fieldDefinitionControls[i].FieldDefinition = PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel.BindingFieldDefinitionNamed(PropertyNames[i]);
         }
         flexGridControlPipes.TableModel = PipeBreakAnalysisEditorFormModel.PipeTableModel;
         listViewControlAnalysis.ListViewModel = PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel;
         listViewControlAnalysis.BindToListViewModel();
         RefreshBoundControls(this, EventArgs.Empty);
         InitializeHelpEx(this, FormModel.HelpId);
      }

      protected override void InitializeText()
      {
         Text = FormModel.Label;
         // Tool strip items take "tooltip" plus their tag as the text key, and buttons take
         // "PipeBreakAnalysisButton" plus their tag.
         foreach (ToolStripItem item in toolStripAnalysis.Items)
         {
            item.Text = TextManager.Current["tooltip" + item.Tag];
         }
         foreach (Control button in panelButtons.Controls)
         {
            button.Text = TextManager.Current["PipeBreakAnalysisButton" + button.Tag];
         }
      }

      protected override void InitializeVisually()
      {
         Icon = (System.Drawing.Icon)GraphicResourceManager.Current["pipebreakanalysis"];
      }

      #endregion

      #region [ Properties ]

      private PipeBreakAnalysisEditorFormModel PipeBreakAnalysisEditorFormModel
      {
         get { return FormModel as PipeBreakAnalysisEditorFormModel; }
      }

      #endregion

      #region [ SyrofenForm Overrides ]

      protected override void SyrofenForm_Closing(object sender, CancelEventArgs e)
      {
         // Committing first keeps edits still pending in the list when the form closes.
         PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel.Commit();
         base.SyrofenForm_Closing(sender, e);
      }

      /// <summary>
      /// The properties, the group rows and the pipe table follow the current analysis and its
      /// representative scenario.
      /// </summary>
      protected override void RefreshBoundControls(object aoSender, EventArgs aea)
      {
         foreach (FieldDefinitionControl control in fieldDefinitionControls)
         {
            control.RefreshControls();
         }
         // A position of -1 means no analysis is selected.
         bool hasAnalysis = PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel.Position > -1;
         // The group grid shows the current analysis's PipeGroupCollection value; a null table
         // model empties it when no analysis is selected.
         flexGridControlGroups.TableModel = hasAnalysis ? (ITableEditorModel)PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel.BindingFieldDefinitionNamed("PipeGroupCollection").Value : null;
         PipeBreakAnalysisEditorFormModel.SetRepresentativeScenarioID();
         foreach (Control button in panelButtons.Controls)
         {
            // Without an analysis only Close and PipeBreakGroups stay usable, since neither one
            // needs an analysis.
            button.Enabled = hasAnalysis || (string)button.Tag == "Close" || (string)button.Tag == "PipeBreakGroups";
         }
      }

      #endregion

      #region Event Handlers of Controls

      private void listViewControlAnalysis_PositionChanged(object aobject, PositionEventArgs apea)
      {
         RefreshBoundControls(this, apea);
      }

      private void PipeBreakListViewModel_ItemsChanged(object sender, ItemsChangedEventArgs e)
      {
         // Only edits to an existing item refresh the right side here; other change types are
         // ignored by this handler.
         if (e.ItemChangeType == ItemChangeType.ItemChanged)
         {
            RefreshBoundControls(this, e);
         }
      }

      private void toolStripAnalysis_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
      {
         switch ((string)e.ClickedItem.Tag)
         {
            case "New":
               listViewControlAnalysis.ListViewModel.AddNew();
               break;
            case "Duplicate":
               // Copies the analysis at the list's current position.
               PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel.Copy(PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel.Position);
               break;
            case "Delete":
               listViewControlAnalysis.DeleteSelectedItems();
               break;
            case "Rename":
               listViewControlAnalysis.RenameFocusedItem();
               break;
            default:
               break;
         }
      }

      private void button_Click(object sender, EventArgs e)
      {
         switch ((string)((Control)sender).Tag)
         {
            case "Validate":
               PipeBreakAnalysisEditorFormModel.Validate();
               break;
            case "Compute":
               Compute(false);
               break;
            case "BatchCompute":
               Compute(true);
               break;
            case "PipeBreakGroups":
               PipeBreakAnalysisEditorFormModel.OpenPipeGroupEditor(this);
               break;
            case "Import":
               Import();
               break;
            case "ZoomTo":
               PipeBreakAnalysisEditorFormModel.ZoomToElement();
               break;
            case "Close":
               Close();
               break;
            default:
               break;
         }
      }

      /// <summary>
      /// Computes in the analysis's representative scenario, then shows the results.
      /// </summary>
      private void Compute(bool batch)
      {
         // Sets the active scenario before computing, and the finally block stops the animation
         // and resets the active scenario even when Compute throws.
         PipeBreakAnalysisEditorFormModel.SetActiveScenario();
         AnimationFormManager.Current.StartAnimation(TextManager.Current["PipeBreakComputingAnalysis"], this);
         try
         {
            PipeBreakAnalysisEditorFormModel.Compute(batch);
         }
         finally
         {
            AnimationFormManager.Current.StopAnimation();
            PipeBreakAnalysisEditorFormModel.ResetActiveScenario();
         }
         // Reached only when computing did not throw, so results are reloaded only after a
         // completed run.
         RefreshBoundControls(this, EventArgs.Empty);
      }

      /// <summary>
      /// Imports pipe break data into the analysis's representative scenario with the wizard,
      /// then shows it; an analysis without one is warned of.
      /// </summary>
      private void Import()
      {
         // Import writes into the representative scenario, so without one the user is warned and
         // nothing opens.
         if (!PipeBreakAnalysisEditorFormModel.CanImport())
         {
            MessageBoxLibrary.ShowWarning(this, TextManager.Current["PipeBreakImportNeedsRepresentativeScenario"], Text);
            return;
         }
         PipeBreakWizardFormModel wizardFormModel = PipeBreakAnalysisEditorFormModel.NewPipeBreakWizardFormModel();
         // The wizard is given the current analysis's element id.
         using (PipeBreakWizardForm wizardForm = new PipeBreakWizardForm(wizardFormModel, PipeBreakAnalysisEditorFormModel.PipeBreakListViewModel.ElementId))
         {
            FormLibrary.ShowDialog(wizardForm, this, true);
         }
         // The wizard model outlives the form so its state can be read after the dialog; it is
         // disposed once the form is gone.
         wizardFormModel.Dispose();
         // The pipe grid is fully refreshed to show imported inputs, then the other bound controls
         // follow.
         flexGridControlPipes.FullRefresh();
         RefreshBoundControls(this, EventArgs.Empty);
      }

      #endregion
   }
}
