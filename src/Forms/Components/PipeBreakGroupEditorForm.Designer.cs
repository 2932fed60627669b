namespace Syrofen.Water.PipeBreak.Forms.Components
{
   partial class PipeBreakGroupEditorForm
   {
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region [ Component Designer generated code ]

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipeBreakGroupEditorForm));
         this.splitContainerPipeBreakGroup = new System.Windows.Forms.SplitContainer();
         this.listViewControlPipeBreakGroup = new Syrofen.Framework.Windows.Forms.Components.ListViewControlEx();
         this.toolStripPipeBreakGroup = new System.Windows.Forms.ToolStrip();
         this.toolStripButtonNew = new System.Windows.Forms.ToolStripButton();
         this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
         this.toolStripButtonRename = new System.Windows.Forms.ToolStripButton();
         this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
         this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
         this.buttonClose = new System.Windows.Forms.Button();
         this.buttonHelp = new System.Windows.Forms.Button();
         this.groupBoxPipeBreakGroup = new System.Windows.Forms.GroupBox();
         this.flexGridControlPipeGroup = new Syrofen.Framework.Windows.Forms.Grid.Components.FlexGridControl();
         this.toolStripPipeGroup = new System.Windows.Forms.ToolStrip();
         this.toolStripButtonSelectionSet = new System.Windows.Forms.ToolStripButton();
         this.toolStripButtonSelectFromDrawing = new System.Windows.Forms.ToolStripButton();
         this.fieldDefinitionControlGroupHistoryLength = new Syrofen.Framework.Windows.Forms.Components.FieldDefinitionControl();
         this.splitContainerPipeBreakGroup.Panel1.SuspendLayout();
         this.splitContainerPipeBreakGroup.Panel2.SuspendLayout();
         this.splitContainerPipeBreakGroup.SuspendLayout();
         this.toolStripPipeBreakGroup.SuspendLayout();
         this.groupBoxPipeBreakGroup.SuspendLayout();
         this.toolStripPipeGroup.SuspendLayout();
         this.SuspendLayout();
         // 
         // splitContainerPipeBreakGroup
         // 
         resources.ApplyResources(this.splitContainerPipeBreakGroup, "splitContainerPipeBreakGroup");
         this.splitContainerPipeBreakGroup.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
         this.splitContainerPipeBreakGroup.Name = "splitContainerPipeBreakGroup";
         // 
         // splitContainerPipeBreakGroup.Panel1
         // 
         this.splitContainerPipeBreakGroup.Panel1.Controls.Add(this.listViewControlPipeBreakGroup);
         this.splitContainerPipeBreakGroup.Panel1.Controls.Add(this.toolStripPipeBreakGroup);
         // 
         // splitContainerPipeBreakGroup.Panel2
         // 
         this.splitContainerPipeBreakGroup.Panel2.Controls.Add(this.buttonClose);
         this.splitContainerPipeBreakGroup.Panel2.Controls.Add(this.buttonHelp);
         this.splitContainerPipeBreakGroup.Panel2.Controls.Add(this.groupBoxPipeBreakGroup);
         this.splitContainerPipeBreakGroup.Panel2.Controls.Add(this.fieldDefinitionControlGroupHistoryLength);
         // 
         // listViewControlPipeBreakGroup
         // 
         this.listViewControlPipeBreakGroup.BackColor = System.Drawing.SystemColors.Window;
         resources.ApplyResources(this.listViewControlPipeBreakGroup, "listViewControlPipeBreakGroup");
         this.listViewControlPipeBreakGroup.ListViewLargeImageList = null;
         this.listViewControlPipeBreakGroup.ListViewModel = null;
         this.listViewControlPipeBreakGroup.ListViewSmallImageList = null;
         this.listViewControlPipeBreakGroup.Name = "listViewControlPipeBreakGroup";
         this.listViewControlPipeBreakGroup.OverrideDoubleClick = false;
         this.listViewControlPipeBreakGroup.PositionChanged += new Syrofen.Framework.Adapting.PositionChangeHandler(this.listViewControlPipeBreakGroup_PositionChanged);
         this.listViewControlPipeBreakGroup.ConfirmDeleteRequested += new System.ComponentModel.CancelEventHandler(this.listViewControlPipeBreakGroup_ConfirmDeleteRequested);
         this.listViewControlPipeBreakGroup.FormatChanged += new Syrofen.Framework.Support.FormatChangeHandler(this.listViewControlPipeBreakGroup_FormatChanged);
         this.listViewControlPipeBreakGroup.MenuRequested += new Syrofen.Framework.Windows.Forms.Components.ListViewControlMenuRequestedHandler(this.listViewControlPipeBreakGroup_MenuRequested);
         // 
         // toolStripPipeBreakGroup
         // 
         this.toolStripPipeBreakGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
         this.toolStripPipeBreakGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonNew,
            this.toolStripButtonDelete,
            this.toolStripButtonRename,
            this.toolStripSeparator1,
            this.toolStripButtonHelp});
         resources.ApplyResources(this.toolStripPipeBreakGroup, "toolStripPipeBreakGroup");
         this.toolStripPipeBreakGroup.Name = "toolStripPipeBreakGroup";
         this.toolStripPipeBreakGroup.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripPipeBreakGroup_ItemClicked);
         // 
         // toolStripButtonNew
         // 
         this.toolStripButtonNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         resources.ApplyResources(this.toolStripButtonNew, "toolStripButtonNew");
         this.toolStripButtonNew.Name = "toolStripButtonNew";
         this.toolStripButtonNew.Tag = "New";
         // 
         // toolStripButtonDelete
         // 
         this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         resources.ApplyResources(this.toolStripButtonDelete, "toolStripButtonDelete");
         this.toolStripButtonDelete.Name = "toolStripButtonDelete";
         this.toolStripButtonDelete.Tag = "Delete";
         // 
         // toolStripButtonRename
         // 
         this.toolStripButtonRename.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         resources.ApplyResources(this.toolStripButtonRename, "toolStripButtonRename");
         this.toolStripButtonRename.Name = "toolStripButtonRename";
         this.toolStripButtonRename.Tag = "Rename";
         // 
         // toolStripSeparator1
         // 
         this.toolStripSeparator1.Name = "toolStripSeparator1";
         resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
         // 
         // toolStripButtonHelp
         // 
         this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
         this.toolStripButtonHelp.Name = "toolStripButtonHelp";
         this.toolStripButtonHelp.Tag = "Help";
         // 
         // buttonClose
         // 
         resources.ApplyResources(this.buttonClose, "buttonClose");
         this.buttonClose.Name = "buttonClose";
         this.buttonClose.UseVisualStyleBackColor = true;
         this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
         // 
         // buttonHelp
         // 
         resources.ApplyResources(this.buttonHelp, "buttonHelp");
         this.buttonHelp.Name = "buttonHelp";
         this.buttonHelp.UseVisualStyleBackColor = true;
         // 
         // groupBoxPipeBreakGroup
         // 
         resources.ApplyResources(this.groupBoxPipeBreakGroup, "groupBoxPipeBreakGroup");
         this.groupBoxPipeBreakGroup.Controls.Add(this.flexGridControlPipeGroup);
         this.groupBoxPipeBreakGroup.Controls.Add(this.toolStripPipeGroup);
         this.groupBoxPipeBreakGroup.Name = "groupBoxPipeBreakGroup";
         this.groupBoxPipeBreakGroup.TabStop = false;
         // 
         // flexGridControlPipeGroup
         // 
         this.flexGridControlPipeGroup.AllowGlobalEdit = false;
         this.flexGridControlPipeGroup.AllowQueryBasedFiltering = false;
         this.flexGridControlPipeGroup.ApplicationModel = null;
         resources.ApplyResources(this.flexGridControlPipeGroup, "flexGridControlPipeGroup");
         this.flexGridControlPipeGroup.IsDockingWindow = false;
         this.flexGridControlPipeGroup.Name = "flexGridControlPipeGroup";
         this.flexGridControlPipeGroup.RefreshAfterGlobalEdit = false;
         this.helpProviderSyrofenForm.SetShowHelp(this.flexGridControlPipeGroup, ((bool)(resources.GetObject("flexGridControlPipeGroup.ShowHelp"))));
         this.flexGridControlPipeGroup.SupportsColumnTooltips = false;
         this.flexGridControlPipeGroup.TableModel = null;
         // 
         // toolStripPipeGroup
         // 
         resources.ApplyResources(this.toolStripPipeGroup, "toolStripPipeGroup");
         this.toolStripPipeGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
         this.toolStripPipeGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSelectionSet,
            this.toolStripButtonSelectFromDrawing});
         this.toolStripPipeGroup.Name = "toolStripPipeGroup";
         this.toolStripPipeGroup.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
         this.toolStripPipeGroup.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripPipeGroup_ItemClicked);
         // 
         // toolStripButtonSelectionSet
         // 
         this.toolStripButtonSelectionSet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         resources.ApplyResources(this.toolStripButtonSelectionSet, "toolStripButtonSelectionSet");
         this.toolStripButtonSelectionSet.Name = "toolStripButtonSelectionSet";
         this.toolStripButtonSelectionSet.Tag = "SelectionSet";
         // 
         // toolStripButtonSelectFromDrawing
         // 
         this.toolStripButtonSelectFromDrawing.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         resources.ApplyResources(this.toolStripButtonSelectFromDrawing, "toolStripButtonSelectFromDrawing");
         this.toolStripButtonSelectFromDrawing.Name = "toolStripButtonSelectFromDrawing";
         this.toolStripButtonSelectFromDrawing.Tag = "SelectionInDrawing";
         // 
         // fieldDefinitionControlGroupHistoryLength
         // 
         this.fieldDefinitionControlGroupHistoryLength.ControlWidthPercent = 60;
         this.fieldDefinitionControlGroupHistoryLength.FieldDefinition = null;
         this.fieldDefinitionControlGroupHistoryLength.FieldDefinitionName = null;
         this.fieldDefinitionControlGroupHistoryLength.InputBackColor = System.Drawing.Color.Empty;
         this.fieldDefinitionControlGroupHistoryLength.LabelWidthPercent = 40;
         resources.ApplyResources(this.fieldDefinitionControlGroupHistoryLength, "fieldDefinitionControlGroupHistoryLength");
         this.fieldDefinitionControlGroupHistoryLength.Name = "fieldDefinitionControlGroupHistoryLength";
         this.fieldDefinitionControlGroupHistoryLength.ReadOnlyDelegate = null;
         this.fieldDefinitionControlGroupHistoryLength.StandardCheckBox = false;
         this.fieldDefinitionControlGroupHistoryLength.SupportsTooltips = false;
         this.fieldDefinitionControlGroupHistoryLength.TooltipAutoPopDelay = 0;
         this.fieldDefinitionControlGroupHistoryLength.UnitWidth = 75;
         // 
         // PipeBreakGroupEditorForm
         // 
         this.AcceptButton = this.buttonClose;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.splitContainerPipeBreakGroup);
         this.FormHelpButton = this.buttonHelp;
         this.MinimizeBox = false;
         this.Name = "PipeBreakGroupEditorForm";
         this.helpProviderSyrofenForm.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
         this.splitContainerPipeBreakGroup.Panel1.ResumeLayout(false);
         this.splitContainerPipeBreakGroup.Panel1.PerformLayout();
         this.splitContainerPipeBreakGroup.Panel2.ResumeLayout(false);
         this.splitContainerPipeBreakGroup.ResumeLayout(false);
         this.toolStripPipeBreakGroup.ResumeLayout(false);
         this.toolStripPipeBreakGroup.PerformLayout();
         this.groupBoxPipeBreakGroup.ResumeLayout(false);
         this.groupBoxPipeBreakGroup.PerformLayout();
         this.toolStripPipeGroup.ResumeLayout(false);
         this.toolStripPipeGroup.PerformLayout();
         this.ResumeLayout(false);
      }

      #endregion

      private System.Windows.Forms.SplitContainer splitContainerPipeBreakGroup;
      private Syrofen.Framework.Windows.Forms.Components.ListViewControlEx listViewControlPipeBreakGroup;
      private System.Windows.Forms.ToolStrip toolStripPipeBreakGroup;
      private System.Windows.Forms.ToolStripButton toolStripButtonNew;
      private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
      private System.Windows.Forms.ToolStripButton toolStripButtonRename;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
      private System.Windows.Forms.ToolStripButton toolStripButtonHelp;
      private Syrofen.Framework.Windows.Forms.Components.FieldDefinitionControl fieldDefinitionControlGroupHistoryLength;
      private System.Windows.Forms.GroupBox groupBoxPipeBreakGroup;
      private System.Windows.Forms.ToolStrip toolStripPipeGroup;
      private Syrofen.Mapping.Forms.MultiPickAssistWithQueriesForm m_selectionForm;
      private System.Windows.Forms.ToolStripButton toolStripButtonSelectionSet;
      private System.Windows.Forms.ToolStripButton toolStripButtonSelectFromDrawing;
      private Syrofen.Framework.Windows.Forms.Grid.Components.FlexGridControl flexGridControlPipeGroup;
      private System.Windows.Forms.Button buttonHelp;
      private System.Windows.Forms.Button buttonClose;
   }
}
