/*
 * Routes shapefile sources into the pipe-break import through the geodatabase synchronizer.
 */
using System.Windows.Forms;
using Syrofen.Framework.Support.Exceptions;
using Syrofen.Support.Support;
using Syrofen.Framework.Application;


using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Conversion;

namespace Syrofen.Water.PipeBreak.Support.Import
{
    public class PbShapeFileExternalDatabaseType : HmShapefileExternalDatabaseType2
    {
        /// <summary>
        /// Only the id, label and extension reach the base constructor.
        /// </summary>
        public PbShapeFileExternalDatabaseType( HmEnumExternalDatabaseTypes aenumid,
                                                string                       alabel,
                                                string                       aextension,
                                                string                       aconnectionString )
            : base( aenumid,
                    alabel,
                    aextension )
        {
        }


        /// <summary>
        /// Every call returns a new PbGeodatabaseDataSynchronizer for the link, so shapefiles go
        /// through the same synchronizer as geodatabase and Oracle sources; the direction is not
        /// consulted.
        /// </summary>
        public override IDataSynchronizer GetSynchronizer( IExternalDatabaseLink   aexdblink,
                                                           SyncDirection           syncDirection )
        {
            return new PbGeodatabaseDataSynchronizer( aexdblink );
        }
    }
}
