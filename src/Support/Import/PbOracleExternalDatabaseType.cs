/*
 * Routes Oracle sources into the pipe-break import. Although it is constructed like the OLE DB
 * types, it gives links the geodatabase synchronizer rather than PbDataSynchronizer.
 */
using System.Windows.Forms;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Support.Exceptions;
using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Framework.Windows.Forms.Library;


using Syrofen.ModelBuilder;
using Syrofen.Calculations.Support.Graphing;
using Syrofen.Framework.Windows;
using Syrofen.ModelBuilder.Conversion;
using Syrofen.ModelBuilder.Forms;

namespace Syrofen.Water.PipeBreak.Support.Import
{
    public class PbOracleExternalDatabaseType : HmOracleExternalDatabaseType
    {
        public PbOracleExternalDatabaseType( HmEnumExternalDatabaseTypes aenumid,
                                             string                       alabel,
                                             string                       aextension,
                                             string                       aconnectionString )
            : base( aenumid,
                    alabel,
                    aextension,
                    aconnectionString )
        {
        }

        /// <summary>
        /// A new PbGeodatabaseDataSynchronizer is returned for the link on every call, for any
        /// direction.
        /// </summary>
        public override IDataSynchronizer GetSynchronizer( IExternalDatabaseLink   aexdblink,
                                                           SyncDirection           syncDirection )
        {
            return new PbGeodatabaseDataSynchronizer( aexdblink );
        }
    }
}
