/*
 * Makes dBase external database sources synchronize through the pipe-break synchronizer; unlike
 * the AutoCAD and DAO variants, its constructor takes no connection string.
 */
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Support;
using Syrofen.ModelBuilder;
using Syrofen.Support.Context;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Support.User;

namespace Syrofen.Water.PipeBreak.Support.Import
{
	public class PbDBaseExternalDatabaseType : HmDBaseExternalDatabaseType
	{
		public PbDBaseExternalDatabaseType(
			HmEnumExternalDatabaseTypes aenumid,
			string alabel,
			string aextension)
			: base( aenumid, alabel, aextension )
		{
		}

		/// <summary>
		/// Each call returns a new synchronizer bound to the given link, and the direction is not
		/// consulted.
		/// </summary>
		public override IDataSynchronizer GetSynchronizer( 
			IExternalDatabaseLink aexdblink, 
			SyncDirection syncDirection )
		{
			return new PbDataSynchronizer( aexdblink );
		}
	}
}
