/*
 * Lets the model builder form get its external database connection manager from
 * PbExternalDBConnectionManager instead of the base class's default. The create-empty hook and the
 * open hook make the same OpenConnectionManager call, passing the project, standalone flag, ArcGIS
 * helper and custom connection filename that the base holds. An "empty" manager and an "opened"
 * manager therefore come from one path.
 */
using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.ModelBuilder;
using Syrofen.Support.Support;
using Syrofen.Support.Library;
using Syrofen.Framework.Security;
using Syrofen.Water.PipeBreak.Support.Import;

namespace Syrofen.Water.PipeBreak.Application.Import
{
	/// <summary>
	///  Addition form model in support of Syrofen.ModelBuilder.Forms.ModelBuilderForm.
	/// </summary>
    public class PbModelBuilderFormModel : ModelBuilderFormModel
    {
		public PbModelBuilderFormModel(bool isStandaloneClient, ISyrofenArcGisHelper arcGisHelper, IDomainProject project)
            : base( isStandaloneClient, arcGisHelper, project)
        {
        }

        /// <summary>
        /// Same as the first overload, but it also forwards a connections filename to the base
        /// constructor.
        /// </summary>
        public PbModelBuilderFormModel(bool isStandaloneClient, ISyrofenArcGisHelper arcGisHelper, IDomainProject project, string connectionsFilename)
            : base(isStandaloneClient, arcGisHelper, project, connectionsFilename)
        {}

        /// <summary>
        /// Both hooks return what OpenConnectionManager builds, so changing one without the other
        /// makes create and open behave differently.
        /// </summary>
        protected override HmExternalDBConnectionManager CreateEmptyExternalDBConnectionManager()
        {
            return PbExternalDBConnectionManager.OpenConnectionManager(Project, IsStandAloneClient, ArcGISHelper, CustomConnectionFilename);
        }

        protected override HmExternalDBConnectionManager OpenExternalDBConnectionManager()
        {
            return PbExternalDBConnectionManager.OpenConnectionManager(Project, IsStandAloneClient, ArcGISHelper, CustomConnectionFilename);
        }
    }
}
