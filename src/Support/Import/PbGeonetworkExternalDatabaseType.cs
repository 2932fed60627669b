/*
 * Lets a geometric-network source take part in the pipe-break import. The type passes its five
 * arguments to the base unchanged and overrides only which synchronizer a link is given.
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
    public class PbGeonetworkExternalDatabaseType : HmGeonetworkExternalDatabaseType
    {
        public PbGeonetworkExternalDatabaseType( HmEnumExternalDatabaseTypes aenumid,
                                                 ISyrofenArcGisHelper         arcGisHelper, 
                                                 string                       alabel,
                                                 string                       aextension,
                                                 string                       aconnectionString )
            : base( aenumid,
                    arcGisHelper,
                    alabel,
                    aextension,
                    aconnectionString )
        {
        }

        /// <summary>
        /// Each call makes a fresh PbGeonetworkDataSynchronizer for the link, whatever the
        /// direction. Its pipe-break options stay at their defaults until its ten-argument
        /// SynchronizeModel is called.
        /// </summary>
        public override IDataSynchronizer GetSynchronizer( IExternalDatabaseLink   aexdblink,
                                                           SyncDirection           syncDirection )
        {
            return new PbGeonetworkDataSynchronizer( aexdblink );
            
        }
    }
}
