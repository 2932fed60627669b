/*
 * Lets a geodatabase source take part in the pipe-break import. The type is built from the same
 * five arguments as its base, ArcGIS helper included, and changes only which synchronizer a link
 * is given.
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
    public class PbGeodatabaseExternalDatabaseType : HmGeodatabaseExternalDatabaseType
    {
        public PbGeodatabaseExternalDatabaseType( HmEnumExternalDatabaseTypes aenumid,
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
        /// Every call returns a new PbGeodatabaseDataSynchronizer bound to the given link. The sync
        /// direction is not consulted, so import and any other direction get the same kind of
        /// synchronizer.
        /// </summary>
        public override IDataSynchronizer GetSynchronizer( IExternalDatabaseLink   aexdblink,
                                                           SyncDirection           syncDirection )
        {
            return new PbGeodatabaseDataSynchronizer( aexdblink );
        }
    }
}
