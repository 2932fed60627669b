/*
 * Wizard page control where the user picks the scenario that receives imported data, the key field
 * used to match elements, and whether and how many notifications to give for breaks on pipes
 * outside the model. On forward entry, OnPreActivate fixes the link's spatial and sync options so
 * the import only updates elements, with no prompts. OnPostActivate then copies the model's
 * notification settings into the controls, and their change handlers write each edit straight back
 * to the model. The two combo boxes are filled by InitializeBindings and write to the link's sync
 * options only on user changes. All state lives in the page model reached through
 * Page2ControlModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Water.PipeBreak.Application.Import;
using Syrofen.ModelBuilder;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

namespace Syrofen.Water.PipeBreak.UserControls.Import
{
  public class PipeBreakImportWizardPage2Control : WizardPageControlBase
  {
    #region Constructors

    /// <summary>
    /// Only builds the controls; the page model is read later, through Page2ControlModel, by the
    /// wizard overrides and the event handlers.
    /// </summary>
    public PipeBreakImportWizardPage2Control()
    {
      InitializeComponent();
    }

    #endregion




    #region WizardPageControlBase Members

    /// <summary>
    /// Leaving the page is never blocked, because the break count box already falls back to a whole
    /// number on bad input.
    /// </summary>
    public override bool QueryDeactivate()
    {
      return true;
    }

    public override bool QueryBackButtonEnable()
    {
      return true;
    }

    public override void OnPreDeactivate()
    {
    }

    /// <summary>
    /// Runs only when moving forward, so going back and returning re-applies these fixed options,
    /// while a backward entry keeps whatever is stored.
    /// </summary>
    public override void OnPreActivate(bool aboolforward)
    {
      if (aboolforward)
      {
        // Coordinates are taken in feet, and no nodes or connectivity are built from geometry, so
        // incoming records can only update existing elements.
        Page2ControlModel.ExternalDatabaseLink.SpatialOptions.CoordinateUnit =
          Unit.Feet;
        Page2ControlModel.ExternalDatabaseLink.SpatialOptions.ShouldCreateMissingTopologyNode = false;
        Page2ControlModel.ExternalDatabaseLink.SpatialOptions.ShouldEstablishConnectivitySpatially = false;
        Page2ControlModel.ExternalDatabaseLink.SyncOptions.AddElements = false;
        Page2ControlModel.ExternalDatabaseLink.SyncOptions.DeleteElements = false;
        Page2ControlModel.ExternalDatabaseLink.SyncOptions.UpdateElements = true;
        Page2ControlModel.ExternalDatabaseLink.SyncOptions.CreateReferenceElementsAutomatically = false;
        Page2ControlModel.ExternalDatabaseLink.SyncOptions.PromptBeforeAddingElements = false;
        Page2ControlModel.ExternalDatabaseLink.SyncOptions.PromptBeforeDeletingElements = false;
        Page2ControlModel.ExternalDatabaseLink.SyncOptions.PromptBeforeUpdatingElements = false ;
        Page2ControlModel.ExternalDatabaseLink.SyncOptions.PromptBeforeAddingComponents = false;
        // RefreshBoundControls is empty here, so this call has no effect on the controls.
        RefreshBoundControls();
      }
    }

    /// <summary>
    /// Setting each control fires its change handler, which writes the same value back to the
    /// model; setting the text box re-runs the whole-number check.
    /// </summary>
    public override void OnPostActivate(bool aboolforward)
    {
      checkBoxNotifications.Checked = Page2ControlModel.UseNotifications;
      radioButtonBreakCount.Checked = Page2ControlModel.ForCustomBreakCount;
      radioButtonAllBreaks.Checked = Page2ControlModel.ForAllBreaks;
      textBoxBreakCount.Text = Page2ControlModel.BreakCount.ToString();
    }

    /// <summary>
    /// Key field list first, then scenario list; both read the link's current sync options to pick
    /// the initial selection.
    /// </summary>
    protected override void InitializeBindings()
    {
      BindKeyFieldList();
      BindScenarioIncomingDataList();
    }

    protected override void InitializeText()
    {
      // Every caption is looked up by the control's own Name, so renaming a control also changes
      // which text it gets.
      checkBoxNotifications.Text = 
        TextManager.Current[checkBoxNotifications.Name];
      labelKeyMappingField.Text =
        TextManager.Current[labelKeyMappingField.Name];
      labelScenarioIncomingData.Text =
        TextManager.Current[labelScenarioIncomingData.Name];
      checkBoxNotifications.Text =
        TextManager.Current[checkBoxNotifications.Name];
      radioButtonBreakCount.Text =
        TextManager.Current[radioButtonBreakCount.Name];
      radioButtonAllBreaks.Text =
        TextManager.Current[radioButtonAllBreaks.Name];
    }

    protected override void RefreshBoundControls()
    {
    }

    #endregion


    #region Class Events Handlers

    private void comboBoxScenarioIncomingData_SelectedIndexChanged(object sender,
      EventArgs e)
    {
      // SelectedIndexChanged also fires when the Bind methods set DataSource or SelectedIndex; the
      // focus test skips those, so only user choices reach the model.
      if(!(sender as ComboBox).Focused)
      {
        return;
      }
      Pair selecteditem =
        ((Pair)(comboBoxScenarioIncomingData.SelectedItem));
      // Second holds the TargetScenarioOnSyncIn value placed in the Pair by
      // BindScenarioIncomingDataList.
      Page2ControlModel.ExternalDatabaseLink.SyncOptions.TargetScenarioOnSyncIn = (TargetScenarioOnSyncIn)selecteditem.Second;
    }

    private void comboBoxInternalKeyField_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (!(sender as ComboBox).Focused)
      {
        return;
      }
      Pair selecteditem =
        (Pair)comboBoxInternalKeyField.SelectedItem;
      // For the custom entry Second is string.Empty, so picking it stores an empty key field.
      Page2ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField = 
        (string)selecteditem.Second;
      RefreshBoundControls();
    }

    /// <summary>
    /// The count box is enabled only when notifications are on and the limit option is chosen, e.g.
    /// checked with "show all" selected leaves it disabled.
    /// </summary>
    private void checkBoxNotifications_CheckedChanged(object sender, EventArgs e)
    {
      radioButtonAllBreaks.Enabled = 
        checkBoxNotifications.Checked;
      radioButtonBreakCount.Enabled = 
        checkBoxNotifications.Checked;
      textBoxBreakCount.Enabled = 
        checkBoxNotifications.Checked && radioButtonBreakCount.Checked;
      Page2ControlModel.UseNotifications = checkBoxNotifications.Checked;
    }

    /// <summary>
    /// Unlike the notifications handler, this enables the text box from the radio state alone,
    /// without looking at the check box.
    /// </summary>
    private void radioButtonBreakCount_CheckedChanged(object sender, EventArgs e)
    {
      textBoxBreakCount.Enabled = radioButtonBreakCount.Checked;
      Page2ControlModel.ForCustomBreakCount = radioButtonBreakCount.Checked;
    }

    /// <summary>
    /// Both radio handlers fire on a switch, since one unchecks as the other checks, so each flag
    /// in the model follows its own button.
    /// </summary>
    private void radioButtonAllBreaks_CheckedChanged(object sender, EventArgs e)
    {
      Page2ControlModel.ForAllBreaks = radioButtonAllBreaks.Checked;
      textBoxBreakCount.Enabled = radioButtonBreakCount.Checked;
    }

    private void textBoxBreakCount_TextChanged(object sender, EventArgs e)
    {
      // Bad input is replaced with "10", which raises TextChanged again; that second pass parses
      // 10 into BreakCount, so typing "abc" ends with BreakCount = 10.
      if(StringLibrary.IsWholeNumber(textBoxBreakCount.Text))
      {
        Page2ControlModel.BreakCount = Int32.Parse(textBoxBreakCount.Text, NumberStyles.Integer);
      }
      else
      {
        textBoxBreakCount.Text = "10";
      }
    }
    #endregion

    
    #region Class Private Members

    /// <summary>
    /// Null when the base class holds no model or one of another type; every member here
    /// dereferences it without a check.
    /// </summary>
    private PipeBreakImportWizardPage2ControlModel Page2ControlModel
    {
      get { return WizardPageControlModel as PipeBreakImportWizardPage2ControlModel; }
    }

    /// <summary>
    /// Both branches store BaseScenario, and only the caption differs between an alternative import
    /// and a normal one.
    /// </summary>
    private void BindScenarioIncomingDataList()
    {
      IList comboItems = new ArrayList();

      if (Page2ControlModel.IsAlternativeImport)
      {
        comboItems.Add(new Pair(
          TextManager.Current["PBCurrentAlternative"],
          TargetScenarioOnSyncIn.BaseScenario));
      }
      else
      {
        comboItems.Add(new Pair(
          TextManager.Current["PBRepresentativeScenario"],
          TargetScenarioOnSyncIn.BaseScenario));
      }

      // BeginUpdate and EndUpdate suppress repainting while the data source and selection are set.
      comboBoxScenarioIncomingData.BeginUpdate();
      comboBoxScenarioIncomingData.DataSource = comboItems;
      comboBoxScenarioIncomingData.DisplayMember = "Key";

      // The list holds only the BaseScenario entry, so a link stored with any other target shows
      // that entry too.
      if (Page2ControlModel.ExternalDatabaseLink.SyncOptions.
        TargetScenarioOnSyncIn == TargetScenarioOnSyncIn.BaseScenario)
      {
        comboBoxScenarioIncomingData.SelectedIndex = 0;
      }
      else
      {
        comboBoxScenarioIncomingData.SelectedIndex = 0;
      }

      comboBoxScenarioIncomingData.EndUpdate();
    }

    /// <summary>
    /// The stored key field maps to an index: "Label" gives 0, "HMIModelingElementGISIDs" gives 1,
    /// and any other value, empty included, selects the custom entry at 2.
    /// </summary>
    private void BindKeyFieldList()
    {                
      IList comboItems = new ArrayList();
      comboItems.Add(new Pair(
        TextManager.Current["Label"], 
        "Label"));
      comboItems.Add(new Pair(Page2ControlModel.GetGISIDLabel(),
        "HMIModelingElementGISIDs"));
      comboItems.Add(new Pair(
        TextManager.Current["PBCustomInternalKeyField"], 
        string.Empty));

      comboBoxInternalKeyField.BeginUpdate();
      comboBoxInternalKeyField.DataSource = comboItems;
      comboBoxInternalKeyField.DisplayMember = "Key";

      if (Page2ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField == 
        "Label")
      {
        comboBoxInternalKeyField.SelectedIndex = 0;
      }
      else if (Page2ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField == 
        "HMIModelingElementGISIDs")
      {
        comboBoxInternalKeyField.SelectedIndex = 1;
      }
      else
      {
        comboBoxInternalKeyField.SelectedIndex = 2;
      }

      comboBoxInternalKeyField.EndUpdate();
    

    }

    #endregion

    #region Windows Form Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Only the designer components container is disposed here; the child controls are handled by
      // base.Dispose.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }


    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.checkBoxNotifications = new System.Windows.Forms.CheckBox();
      this.comboBoxInternalKeyField = new System.Windows.Forms.ComboBox();
      this.labelKeyMappingField = new System.Windows.Forms.Label();
      this.comboBoxScenarioIncomingData = new System.Windows.Forms.ComboBox();
      this.labelScenarioIncomingData = new System.Windows.Forms.Label();
      this.textBoxBreakCount = new System.Windows.Forms.TextBox();
      this.radioButtonBreakCount = new System.Windows.Forms.RadioButton();
      this.radioButtonAllBreaks = new System.Windows.Forms.RadioButton();
      this.SuspendLayout();
      // 
      // checkBoxNotifications
      // 
      this.checkBoxNotifications.Checked = true;
      this.checkBoxNotifications.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxNotifications.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxNotifications.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.checkBoxNotifications.Location = new System.Drawing.Point(3, 147);
      this.checkBoxNotifications.Name = "checkBoxNotifications";
      this.checkBoxNotifications.Size = new System.Drawing.Size(387, 20);
      this.checkBoxNotifications.TabIndex = 13;
      this.checkBoxNotifications.Text = "Provide notifications for pipe breaks assigned to pipes not included in model";
      this.checkBoxNotifications.UseVisualStyleBackColor = true;
      this.checkBoxNotifications.CheckedChanged += new System.EventHandler(this.checkBoxNotifications_CheckedChanged);
      // 
      // comboBoxInternalKeyField
      // 
      this.comboBoxInternalKeyField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxInternalKeyField.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.comboBoxInternalKeyField.FormattingEnabled = true;
      this.comboBoxInternalKeyField.Location = new System.Drawing.Point(9, 76);
      this.comboBoxInternalKeyField.Name = "comboBoxInternalKeyField";
      this.comboBoxInternalKeyField.Size = new System.Drawing.Size(172, 21);
      this.comboBoxInternalKeyField.TabIndex = 12;
      this.comboBoxInternalKeyField.SelectedIndexChanged += new System.EventHandler(this.comboBoxInternalKeyField_SelectedIndexChanged);
      // 
      // labelKeyMappingField
      // 
      this.labelKeyMappingField.AutoSize = true;
      this.labelKeyMappingField.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.labelKeyMappingField.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.labelKeyMappingField.Location = new System.Drawing.Point(3, 56);
      this.labelKeyMappingField.Name = "labelKeyMappingField";
      this.labelKeyMappingField.Size = new System.Drawing.Size(220, 13);
      this.labelKeyMappingField.TabIndex = 11;
      this.labelKeyMappingField.Text = "Specify key field used during object mapping:";
      // 
      // comboBoxScenarioIncomingData
      // 
      this.comboBoxScenarioIncomingData.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxScenarioIncomingData.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.comboBoxScenarioIncomingData.FormattingEnabled = true;
      this.comboBoxScenarioIncomingData.Location = new System.Drawing.Point(9, 22);
      this.comboBoxScenarioIncomingData.Name = "comboBoxScenarioIncomingData";
      this.comboBoxScenarioIncomingData.Size = new System.Drawing.Size(172, 21);
      this.comboBoxScenarioIncomingData.TabIndex = 10;
      this.comboBoxScenarioIncomingData.SelectedIndexChanged += new System.EventHandler(this.comboBoxScenarioIncomingData_SelectedIndexChanged);
      // 
      // labelScenarioIncomingData
      // 
      this.labelScenarioIncomingData.AutoSize = true;
      this.labelScenarioIncomingData.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.labelScenarioIncomingData.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.labelScenarioIncomingData.Location = new System.Drawing.Point(3, 0);
      this.labelScenarioIncomingData.Name = "labelScenarioIncomingData";
      this.labelScenarioIncomingData.Size = new System.Drawing.Size(217, 13);
      this.labelScenarioIncomingData.TabIndex = 9;
      this.labelScenarioIncomingData.Text = "How would you like to import incoming data?";
      // 
      // textBoxBreakCount
      // 
      this.textBoxBreakCount.Location = new System.Drawing.Point(214, 172);
      this.textBoxBreakCount.Name = "textBoxBreakCount";
      this.textBoxBreakCount.Size = new System.Drawing.Size(33, 20);
      this.textBoxBreakCount.TabIndex = 18;
      this.textBoxBreakCount.Text = "10";
      this.textBoxBreakCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.textBoxBreakCount.TextChanged += new System.EventHandler(this.textBoxBreakCount_TextChanged);
      // 
      // radioButtonBreakCount
      // 
      this.radioButtonBreakCount.AutoSize = true;
      this.radioButtonBreakCount.Checked = true;
      this.radioButtonBreakCount.Location = new System.Drawing.Point(20, 173);
      this.radioButtonBreakCount.Name = "radioButtonBreakCount";
      this.radioButtonBreakCount.Size = new System.Drawing.Size(188, 17);
      this.radioButtonBreakCount.TabIndex = 20;
      this.radioButtonBreakCount.TabStop = true;
      this.radioButtonBreakCount.Text = "Limit the number of notifications to:";
      this.radioButtonBreakCount.UseVisualStyleBackColor = true;
      this.radioButtonBreakCount.CheckedChanged += new System.EventHandler(this.radioButtonBreakCount_CheckedChanged);
      // 
      // radioButtonAllBreaks
      // 
      this.radioButtonAllBreaks.AutoSize = true;
      this.radioButtonAllBreaks.Location = new System.Drawing.Point(20, 196);
      this.radioButtonAllBreaks.Name = "radioButtonAllBreaks";
      this.radioButtonAllBreaks.Size = new System.Drawing.Size(124, 17);
      this.radioButtonAllBreaks.TabIndex = 21;
      this.radioButtonAllBreaks.Text = "Show all notifications";
      this.radioButtonAllBreaks.UseVisualStyleBackColor = true;
      this.radioButtonAllBreaks.CheckedChanged += new System.EventHandler(this.radioButtonAllBreaks_CheckedChanged);
      // 
      // PipeBreakImportWizardPage2Control
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.radioButtonAllBreaks);
      this.Controls.Add(this.textBoxBreakCount);
      this.Controls.Add(this.checkBoxNotifications);
      this.Controls.Add(this.comboBoxInternalKeyField);
      this.Controls.Add(this.labelKeyMappingField);
      this.Controls.Add(this.comboBoxScenarioIncomingData);
      this.Controls.Add(this.labelScenarioIncomingData);
      this.Controls.Add(this.radioButtonBreakCount);
      this.Name = "PipeBreakImportWizardPage2Control";
      this.Size = new System.Drawing.Size(530, 378);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// Created and placed in InitializeComponent; their designer texts are replaced by
    /// InitializeText, and their designer defaults are overwritten by OnPostActivate.
    /// </summary>
    private CheckBox checkBoxNotifications;
    private ComboBox comboBoxInternalKeyField;
    private Label labelKeyMappingField;
    private ComboBox comboBoxScenarioIncomingData;
    private Label labelScenarioIncomingData;
    private TextBox textBoxBreakCount;
    private RadioButton radioButtonBreakCount;
    private RadioButton radioButtonAllBreaks;
    #endregion




  }
}
