/*
 * Wizard page that, when asked for its control, builds a PipeBreakImportWizardPage3Control and
 * loads it with the page model's control model.
 */
using System.Windows.Forms;
using Syrofen.Support.Support;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Framework.Windows.Forms.Application;

namespace Syrofen.Water.PipeBreak.UserControls.Import
{
  public class PipeBreakImportWizardPage3 : WizardPage
  {
    #region Constructors

    public PipeBreakImportWizardPage3(WizardPageModel apagemodel) : base(apagemodel)
    {
    }

    #endregion

    #region WizardPage members

    /// <summary>
    /// A new control is created on every call, and it gets its state only through
    /// LoadWizardPageControl.
    /// </summary>
    protected override IWizardPageControl NewWizardPageControl()
    {
      WizardPageControlBase resultcontrol = new PipeBreakImportWizardPage3Control();
      resultcontrol.LoadWizardPageControl(WizardPageModel.WizardPageControlModel);
      return resultcontrol;
    }



    #endregion
  }
}
