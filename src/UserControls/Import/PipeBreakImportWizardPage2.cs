using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Forms;

namespace Syrofen.Water.PipeBreak.UserControls.Import
    {
    /// <summary>
    /// Second page of the pipe break import wizard. It only creates its control and hands over the
    /// page's control model.
    /// </summary>
    public class PipeBreakImportWizardPage2 : WizardPage
        {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PipeBreakImportWizardPage2"/> class.
        /// </summary>
        public PipeBreakImportWizardPage2(WizardPageModel apagemodel) : base(apagemodel)
            {
            }

        #endregion

        #region WizardPage implementation

        /// <summary>
        /// Creates a <see cref="PipeBreakImportWizardPage2Control"/> instance and loads the page's control model into it.
        /// </summary>
        protected override IWizardPageControl NewWizardPageControl()
            {
            // The control model is loaded into the new control before it is returned, so the
            // wizard receives a control that is already populated.
            WizardPageControlBase lpagecontrol = new PipeBreakImportWizardPage2Control();
            lpagecontrol.LoadWizardPageControl( WizardPageModel.WizardPageControlModel );
            return lpagecontrol;
            }

        #endregion

        }

    }
