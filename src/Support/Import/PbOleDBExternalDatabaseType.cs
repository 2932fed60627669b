/*
 * Routes OLE DB sources into the pipe-break import. It keeps the base type's four-argument
 * construction and changes only which synchronizer a link is given.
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
    public class PbOleDBExternalDatabaseType : HmOleDBExternalDatabaseType
    {
        public PbOleDBExternalDatabaseType( HmEnumExternalDatabaseTypes aenumid,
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
        /// Returns a new PbDataSynchronizer bound to the link on every call; the direction argument
        /// plays no part in the choice.
        /// </summary>
        public override IDataSynchronizer GetSynchronizer( IExternalDatabaseLink   aexdblink,
                                                           SyncDirection           syncDirection )
        {
            return new PbDataSynchronizer( aexdblink );
        }
    }
}
