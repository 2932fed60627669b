/*
 * Routes OLE DB universal data link sources into the pipe-break import. Its four constructor
 * arguments go to the base unchanged, and only the synchronizer a link receives is replaced.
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
    public class PbOleDBUniversalDataLinkExternalDatabaseType : HmOleDBUniversalDataLinkExternalDatabaseType
    {
        public PbOleDBUniversalDataLinkExternalDatabaseType( HmEnumExternalDatabaseTypes aenumid,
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
        /// Returns a new PbDataSynchronizer for the link on every call, as the other OLE DB types
        /// do; the sync direction has no effect on the choice.
        /// </summary>
        public override IDataSynchronizer GetSynchronizer( IExternalDatabaseLink   aexdblink,
                                                            SyncDirection           syncDirection )
        {
            return new PbDataSynchronizer( aexdblink );
        }
    }
}
