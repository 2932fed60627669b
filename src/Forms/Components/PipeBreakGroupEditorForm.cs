/*
 * Lets the user maintain a list of pipe break groups: the left-hand list view is bound to the form
 * model's list editor model, and the right-hand side shows the current group's history length
 * field and a grid bound to its "PipeGroupCollection" value. Moving the list position refreshes
 * those bound controls and enables or disables the toolbar buttons, which are dispatched by the
 * string Tags set on them in the designer. Pipes are added either from a stored selection set
 * through a modal dialog, or by picking in the drawing, which finishes later in the SelectionEnded
 * handler. On closing, the list position is cleared and the model committed before the base
 * closing logic runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Framework.Windows.Forms.Grid;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Framework.Windows.Forms.Support;
using Syrofen.Mapping.Application;
using Syrofen.Mapping.Forms;
using Syrofen.Mapping.Support;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Application;
using Syrofen.Water.PipeBreak.Application.Components;

namespace Syrofen.Water.PipeBreak.Forms.Components
{
   public partial class PipeBreakGroupEditorForm : SyrofenForm
   {
      #region [ Life Cycle ]

      /// <summary>
      /// Instantiates a new form to edit a list of Pipe Break Groups.
      /// </summary>
      /// <param name="formModel">The form model to use when drawing the data.</param>
      public PipeBreakGroupEditorForm(SyrofenFormModel formModel) : base(formModel)
      {
         InitializeComponent();
      }

      #endregion


      #region [ Initialize ]

      /// <summary>
      /// Performs any necessary events initialization for the form.
      /// </summary>
      protected override void InitializeEvents()
      {
         PipeBreakGroupEditorFormModel.ApplicationEventChannel.ApplicationChanged += new ApplicationChangedHandler(HandleApplicationEventChannel_ApplicationChanged);
      }

      /// <summary>
      /// Performs any necessary events disposal for the form.
      /// </summary>
      protected override void DisposeEvents()
      {
         // Removing a newly constructed delegate works because delegate equality compares target
         // and method, so this detaches the handler attached in InitializeEvents.
         PipeBreakGroupEditorFormModel.ApplicationEventChannel.ApplicationChanged -= new ApplicationChangedHandler(HandleApplicationEventChannel_ApplicationChanged);
      }

      /// <summary>
      /// Performs any necessary data bindings initialization for the form.
      /// </summary>
      protected override void InitializeBindings()
      {
         // Bind controls
         fieldDefinitionControlGroupHistoryLength.FieldDefinition = PipeBreakGroupEditorFormModel.ListViewEditorModel.BindingFieldDefinitionNamed("PipeBreakGroup_LengthOfHistory");
         // The grid takes whatever collection is the binding field's value at this moment, so it
         // is re-read in RefreshBoundControls and after adding from a selection set whenever the
         // current group may have changed.
         flexGridControlPipeGroup.TableModel = (ITableEditorModel)PipeBreakGroupEditorFormModel.ListViewEditorModel.BindingFieldDefinitionNamed("PipeGroupCollection").Value;
         listViewControlPipeBreakGroup.ListViewModel = PipeBreakGroupEditorFormModel.ListViewEditorModel;
         listViewControlPipeBreakGroup.BindToListViewModel();

         // Additional adjustments for the PipeBreakGroupEditorEditorModel
         listViewControlPipeBreakGroup.ListView.MultiSelect = true;

         // Initialize controls
         RefreshBoundControls(this, EventArgs.Empty);

         // Initialize Tooltip and HTML help for controls
         InitializeHelpEx(this, FormModel.HelpId);
      }

      /// <summary>
      /// Performs any necessary text initialization for the form.
      /// </summary>
      protected override void InitializeText()
      {
         // The caption comes from the model's Label, and all other texts are looked up by key in
         // the current TextManager.
         Text = FormModel.Label;
         groupBoxPipeBreakGroup.Text = TextManager.Current["groupBoxPipeBreakGroup"];
         toolStripButtonSelectionSet.ToolTipText = TextManager.Current["createFromSelectionSet"];
         toolStripButtonSelectFromDrawing.ToolTipText = TextManager.Current["createFromSelection"];
         toolStripButtonNew.ToolTipText = TextManager.Current["tooltipNew"];
         toolStripButtonDelete.ToolTipText = TextManager.Current["tooltipDelete"];
         toolStripButtonRename.ToolTipText = TextManager.Current["tooltipRename"];
         toolStripButtonHelp.ToolTipText = TextManager.Current["tooltipHelp"];
      }

      /// <summary>
      /// Performs any necessary graphics initialization for the form.
      /// </summary>
      protected override void InitializeVisually()
      {
         // Set form icon
         this.Icon = (Icon)GraphicResourceManager.Current["pipebreakgroup"];

         // Buttons form image
         ImageList toolBarImageList = new ImageList();
         // Both tool strips share this one image list, and the ImageIndex values below depend on
         // this add order: 0 new, 1 delete, 2 rename, 3 help, 4 selection sets, 5 select from
         // drawing; inserting an image shifts every later index.
         toolBarImageList.Images.Add((Icon)GraphicResourceManager.Current["new"]);
         toolBarImageList.Images.Add((Icon)GraphicResourceManager.Current["delete"]);
         toolBarImageList.Images.Add((Icon)GraphicResourceManager.Current["rename"]);
         toolBarImageList.Images.Add((Icon)GraphicResourceManager.Current["help"]);
         toolBarImageList.Images.Add((Icon)GraphicResourceManager.Current["selectionsets"]);
         toolBarImageList.Images.Add((Icon)GraphicResourceManager.Current["selectfromdrawing"]);
         toolStripPipeBreakGroup.ImageList = toolBarImageList;
         toolStripButtonNew.ImageIndex = 0;
         toolStripButtonDelete.ImageIndex = 1;
         toolStripButtonRename.ImageIndex = 2;
         toolStripButtonHelp.ImageIndex = 3;

         // Pipe group toolbar
         toolStripPipeGroup.ImageList = toolBarImageList;
         // Indexes 4 and 5 address the same shared list, so these icons rely on the first four
         // entries staying in place.
         toolStripButtonSelectionSet.ImageIndex = 4;
         toolStripButtonSelectFromDrawing.ImageIndex = 5;

         // Initialize list image list
         ImageList listImageList = new ImageList();
         // The list holds a single icon at index 0, used for the group entries.
         listImageList.Images.Add((Icon)GraphicResourceManager.Current["pipebreakgroup"]);
         listViewControlPipeBreakGroup.ListViewSmallImageList = listImageList;
      }

      #endregion

       /// <summary>
       /// Hides the form when the project is closing and shows it again when a project is opened;
       /// all other change types are ignored.
       /// </summary>
       private void HandleApplicationEventChannel_ApplicationChanged(object sender, ApplicationChangedArgs e)
      {
         switch (e.ChangeType)
         {
            case ApplicationChangeType.ProjectClosing:
               Hide();
               break;

            // BringToFront runs only when the sender's runtime type is exactly the form model's
            // type, not a derived or unrelated type.
            case ApplicationChangeType.ProjectOpened:
               Show();

               // NOTE: There seems to be digest window that floats, if bringToFront is not here...
               if (sender.GetType() == FormModel.GetType())
                  this.BringToFront();
               break;

            default:
               break;
         }
      }


      #region [ Events ]

      /// <summary>
      /// Creates the selection set editor and adds the selected selection set's items.
      /// </summary>
      private void AddFromSelectionSet()
      {
         // The dialog is created and disposed by the using block on every path, including the path
         // that only shows the warning because no selection sets exist.
         SelectionSetEditorFormModel oSelectionSetEditorFormModel = PipeBreakGroupEditorFormModel.NewSelectionSetEditorFormModel();

         using (SelectionSetEditorForm oSelectionSetEditorForm = new SelectionSetEditorForm(oSelectionSetEditorFormModel))
         {
            if (PipeBreakGroupEditorFormModel.HasSelectionSets())
            {
               if (FormLibrary.ShowDialog(oSelectionSetEditorForm, this, false) == DialogResult.OK)
               {
                  // The binding value must be a boxed int; a null or differently typed value makes
                  // this unboxing cast throw.
                  int nSelectionSetID = (int)oSelectionSetEditorFormModel.SelectionSetEditorModel.BindingFieldDefinitionNamed("SelectionSetID").Value;

                  
                  // The animation is started before the try so the finally block stops it even if
                  // adding the selection set throws.
                  AnimationFormManager.Current.StartAnimation(TextManager.Current["AddFromSelectionSet_ProcessingIDs"], this);
                  try
                  {
                     PipeBreakGroupEditorFormModel.AddFromSelectionSet(nSelectionSetID, this);
                     // The grid is rebound to the current collection value and fully refreshed so
                     // the added pipes appear.
                     flexGridControlPipeGroup.TableModel = (ITableEditorModel)PipeBreakGroupEditorFormModel.ListViewEditorModel.BindingFieldDefinitionNamed("PipeGroupCollection").Value;
                     flexGridControlPipeGroup.FullRefresh();
                  }
                  finally
                  {
                     AnimationFormManager.Current.StopAnimation();
                  }
               }
            }
            else
            {
               ShowWarning(TextManager.Current["FromSelectionSet_NoSelectionSets"]);
            }
         }
      }

      /// <summary>
      /// Opens the Multiple Select Assist with Queries form and allows the user to add features to the global selection.
      /// </summary>
      private void AddFromSelection()
      {
         // Starts an interactive pick and returns before it completes; the chosen ids arrive in
         // MultipleSelect_SelectionEnded, which closes the assist form kept in m_selectionForm and
         // calls EndSelection.
         IMultipleSelectEx multipleSelect = PipeBreakGroupEditorFormModel.NewMultipleSelect();
         MultiPickAssistWithQueriesFormModel multiPickAssistWithQueriesFormModel = PipeBreakGroupEditorFormModel.NewMultiPickAssistWithQueriesFormModel(multipleSelect);

         m_selectionForm = new MultiPickAssistWithQueriesForm(multiPickAssistWithQueriesFormModel);

         // Paired with EndSelection in MultipleSelect_SelectionEnded, which runs whether the pick
         // is confirmed or cancelled.
         PipeBreakGroupEditorFormModel.StartSelection();

         FormLibrary.Show(m_selectionForm, this);

         // The handler is attached before DoMultipleSelect starts the pick, so an end raised
         // during that call still reaches it.
         multipleSelect.SelectionEnded += new MultiSelectExSelectionEndedEventHandler(MultipleSelect_SelectionEnded);

         PipeBreakGroupEditorFormModel.FeatureManager.DoMultipleSelect(multipleSelect, false, TextManager.Current["SelectPipes"]);
      }

      #endregion


      #region [ Properties ]

      /// <summary>
      /// Returns null when FormModel is not a PipeBreakGroupEditorFormModel, and every member
      /// reading it would then throw a NullReferenceException.
      /// </summary>
      private PipeBreakGroupEditorFormModel PipeBreakGroupEditorFormModel
      {
         get
         {
            return FormModel as PipeBreakGroupEditorFormModel;
         }
      }

      #endregion


      #region [ SyrofenForm Overrides ]

      /// <summary>
      /// Saved settings are restored after the base load; they are written back in
      /// SyrofenForm_Closed.
      /// </summary>
      protected override void SyrofenForm_Load(object sender, EventArgs e)
      {
         base.SyrofenForm_Load(sender, e);
         base.LoadFormSettings();
      }

      /// <summary>
      /// Focus moves to the split container, the position goes to -1 (no current group, the same
      /// value that disables the group buttons) and the model is committed, all before the base
      /// closing handler runs.
      /// </summary>
      protected override void SyrofenForm_Closing(object sender, CancelEventArgs e)
      {
         splitContainerPipeBreakGroup.Focus();
         listViewControlPipeBreakGroup.ListViewModel.Position = -1;
         listViewControlPipeBreakGroup.ListViewModel.Commit();
         base.SyrofenForm_Closing(sender, e);
      }

      /// <summary>
      /// Settings are saved before the base closed handling runs.
      /// </summary>
      protected override void SyrofenForm_Closed(object sender, EventArgs e)
      {
         base.SaveFormSettings();
         base.SyrofenForm_Closed(sender, e);
      }

      #endregion


      #region Event Handlers of Controls

      /// <summary>
      /// Refreshes the contents of bound controls to match the form's data model.
      /// </summary>
      /// <param name="aoSender">The object calling this method.</param>
      /// <param name="aea">Any event arguments.</param>
      protected override void RefreshBoundControls(Object aoSender, EventArgs aea)
      {
         // Refreshes the history length field and rebinds the grid to the collection of whichever
         // group is now current.
         fieldDefinitionControlGroupHistoryLength.RefreshControls();
         flexGridControlPipeGroup.TableModel = (ITableEditorModel)PipeBreakGroupEditorFormModel.ListViewEditorModel.BindingFieldDefinitionNamed("PipeGroupCollection").Value;
      }

      /// <summary>
      /// Position -1 means no current group; for example Position 2 enables Delete, Rename and both
      /// pipe-group buttons, while -1 disables all of them.
      /// </summary>
      private void listViewControlPipeBreakGroup_PositionChanged(object aobject, PositionEventArgs apea)
      {
         RefreshBoundControls(this, apea);

         this.toolStripButtonDelete.Enabled = (apea.Position > -1);
         this.toolStripButtonRename.Enabled = this.toolStripButtonDelete.Enabled;

         // Pipe Group
         this.toolStripPipeGroup.Enabled = (apea.Position > -1);
         this.toolStripButtonSelectionSet.Enabled = this.toolStripPipeGroup.Enabled;
         this.toolStripButtonSelectFromDrawing.Enabled = this.toolStripPipeGroup.Enabled;
      }

      private void listViewControlPipeBreakGroup_FormatChanged(Object aobject, FormatChangeEventArgs afea)
      {
         RefreshBoundControls(this, afea);
      }

      /// <summary>
      /// Dispatches on the designer Tags "New", "Delete", "Rename" and "Help"; an item without a
      /// Tag, such as the separator, casts to null and falls to the default case, while a
      /// non-string Tag would make the cast throw.
      /// </summary>
      private void toolStripPipeBreakGroup_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
      {
         string toolID = (string)(e.ClickedItem.Tag);

         switch (toolID)
         {
            case "New":
               listViewControlPipeBreakGroup.ListViewModel.AddNew();
               break;

            case "Delete":
               listViewControlPipeBreakGroup.DeleteSelectedItems();
               break;

            case "Rename":
               listViewControlPipeBreakGroup.RenameFocusedItem();
               break;

            case "Help":
               this.HtmlHelp.ShowHelp(this, HtmlHelp.HelpWindowType.Related, FormModel.HelpId);
               break;

            default:
               break;
         }
      }

      /// <summary>
      /// Deletion is cancelled only on an explicit No; any other answer lets it proceed.
      /// </summary>
      private void listViewControlPipeBreakGroup_ConfirmDeleteRequested(object sender, CancelEventArgs e)
      {
         e.Cancel = (MessageBoxLibrary.ShowDeleteUndoConfirmationResponseMessageBox(this) == DialogResult.No);
      }

      /// <summary>
      /// The drawing button's Tag is "SelectionInDrawing", which differs from its control name, so
      /// a renamed Tag must be changed in both places.
      /// </summary>
      private void toolStripPipeGroup_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
      {
         string toolID = (string)(e.ClickedItem.Tag);

         switch (toolID)
         {
            case "SelectionSet":
               AddFromSelectionSet();
               break;

            case "SelectionInDrawing":
               AddFromSelection();
               break;

            default:
               break;
         }
      }

      /// <summary>
      /// Clears m_selectionForm and calls EndSelection on every outcome, and adds pipes only when
      /// the pick was not cancelled.
      /// </summary>
      private void MultipleSelect_SelectionEnded(object sender, MultiSelectExSelectionEndedEventArgs e)
      {
         // Close the multiple selection form if this wasn't the creaters that click cancel or OK.
         if (m_selectionForm != null && !m_selectionForm.IsDisposed)
            m_selectionForm.Close();

         // Destroy the form's references.
         m_selectionForm = null;

         PipeBreakGroupEditorFormModel.EndSelection();

         if (!e.Cancelled)
         {
            // Ok was pressed, so process those ids.
            AnimationFormManager.Current.StartAnimation(TextManager.Current["AddFromSelectionSet_ProcessingIDs"], this);
            try
            {
               // No picked ids still calls AddFromDrawing with an empty collection; with several
               // entries, for example three, only the first entry's Ids are passed and the other
               // two are ignored.
               if (e.Ids.Count == 0)
               {
                  PipeBreakGroupEditorFormModel.AddFromDrawing(new HmIDCollection(), this);
               }
               else
               {
                  PipeBreakGroupEditorFormModel.AddFromDrawing(e.Ids[0].Ids, this);
               }
            }
            finally
            {
               AnimationFormManager.Current.StopAnimation();
            }
         }
      }

      /// <summary>
      /// Remove any unnecessary rename and deleted options on the context menu.
      /// </summary>
      private void listViewControlPipeBreakGroup_MenuRequested(Object aobject, ListViewControlMenuEventArgs e)
      {
         // The two entries to drop are taken by position, so this relies on them being the last
         // two; for example five items leave three, and a menu with a single item is left
         // unchanged.
         if (e.ContextMenu.MenuItems.Count > 1)
         {
            e.ContextMenu.MenuItems.RemoveAt(e.ContextMenu.MenuItems.Count - 1);
            e.ContextMenu.MenuItems.RemoveAt(e.ContextMenu.MenuItems.Count - 1);
         }
      }

      #endregion

      /// <summary>
      /// buttonClose is also the form's AcceptButton, so pressing Enter closes the form the same
      /// way, passing through the closing override that commits the model.
      /// </summary>
      private void buttonClose_Click(object sender, EventArgs e)
      {
         Close();
      }
   }
}
