/*
 * Routes multi-file OLE DB sources into the pipe-break import. Construction is passed straight to
 * the base type, and only the synchronizer given to a link changes.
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
    public class PbOleDBMultifileExternalDatabaseType : HmOleDBMultifileExternalDatabaseType
    {
        public PbOleDBMultifileExternalDatabaseType( HmEnumExternalDatabaseTypes aenumid,
                                                     string   alabel,
                                                     string   aextension,
                                                     string   aconnectionString )
            : base( aenumid,
                    alabel,
                    aextension,
                    aconnectionString )
        {
        }

        /// <summary>
        /// Returns a new PbDataSynchronizer for the link on every call, the same kind the
        /// single-file OLE DB type returns; the direction is not consulted.
        /// </summary>
        public override IDataSynchronizer GetSynchronizer( IExternalDatabaseLink   aexdblink,
                                                           SyncDirection           syncDirection )
        {
            return new PbDataSynchronizer( aexdblink );
        }
    }
}
