/*
 * Makes DAO external database sources, which carry a connection string, synchronize through the
 * pipe-break synchronizer instead of the base type's own.
 */
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Support;
using Syrofen.Support.Support;
using Syrofen.Support.User;

namespace Syrofen.Water.PipeBreak.Support.Import
{
	public class PbDAOExternalDatabaseType : HmDAOExternalDatabaseType
	{
		public PbDAOExternalDatabaseType(
			HmEnumExternalDatabaseTypes aenumid,
			string alabel,
			string aextension,
			string aconnectionString)
			: base( aenumid, alabel, aextension, aconnectionString )
		{
		}

		/// <summary>
		/// Whatever direction is passed, each call returns a new synchronizer bound to the given
		/// link.
		/// </summary>
		public override IDataSynchronizer GetSynchronizer(
			IExternalDatabaseLink aexdblink, 
			SyncDirection syncDirection )
		{
			return new PbDataSynchronizer( aexdblink );
		}
	}
}
