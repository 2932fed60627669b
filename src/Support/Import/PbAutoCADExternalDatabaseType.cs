/*
 * Makes AutoCAD external database sources synchronize through the pipe-break synchronizer, and its
 * constructor passes every argument straight to the base type.
 */
using Syrofen.ModelBuilder;

namespace Syrofen.Water.PipeBreak.Support.Import
{
	public class PbAutoCADExternalDatabaseType : HmAutoCADExternalDatabaseType
	{
		public PbAutoCADExternalDatabaseType(
			HmEnumExternalDatabaseTypes aenumid,
			string alabel,
			string aextension,
			string aconnectionString)
			: base( aenumid, alabel, aextension, aconnectionString )
		{
		}

		/// <summary>
		/// The direction argument is ignored, and each call returns a new synchronizer bound to the
		/// given link.
		/// </summary>
		public override IDataSynchronizer GetSynchronizer( 
			IExternalDatabaseLink aexdblink, 
			SyncDirection syncDirection )
		{
			return new PbDataSynchronizer( aexdblink );
		}
	}
}
