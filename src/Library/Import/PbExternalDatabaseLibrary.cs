/*
 * Builds the list of external data source types that can be picked for import, each entry pairing
 * an enum value with a localized display name, a file filter and, where used, an OLE DB connection
 * string. A fixed base list is built first, Oracle is appended when the static flag allows it, and
 * ArcGIS-backed types are inserted at fixed positions when a helper is supplied. The flag is
 * shared process-wide, so it must be set before this method is called for Oracle to appear.
 */
using System.Collections;

using Syrofen.Framework.Support;
using Syrofen.ModelBuilder;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Support.Import;

namespace Syrofen.Water.PipeBreak.Library.Import
{
	public static class PbExternalDatabaseLibrary
	{
		/// <summary>
		/// Process-wide static flag read by each call to AvailableExternalDatabaseTypes; it
		/// defaults to false, so Oracle is left out until the setter runs.
		/// </summary>
		private static bool m_appSupportsOracle;

		/// <summary>
		/// Returns a new list on every call, so callers may change it freely; a null arcGisHelper
		/// leaves out the geonetwork and geodatabase types.
		/// </summary>
		public static ArrayList AvailableExternalDatabaseTypes(ISyrofenArcGisHelper arcGisHelper)
		{
			ArrayList externalDatabaseTypes = new ArrayList();

			// Key prefix for TextManager lookups; adding an enum value to a string uses the
			// value's name, so the ShapeFile entry looks up "MBDataSourceNameShapeFile".
			string mbDataSourceNameBase = "MBDataSourceName";

			// Base list of 17 entries: the four Access types sit at indices 0–3 and Autocad at 4.
			// The insert positions used below depend on this order. Entries that share a provider
			// differ only in Extended Properties, which select the file format variant.
			externalDatabaseTypes = new ArrayList(new object[]
				{
					new PbOleDBExternalDatabaseType(
						HmEnumExternalDatabaseTypes.MicrosoftAccess2003,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.MicrosoftAccess2003],
						"*.mdb", 
						"Provider=Microsoft.Jet.OLEDB.4.0;"), 
					new PbOleDBExternalDatabaseType(
						HmEnumExternalDatabaseTypes.MicrosoftAccess2002_2003,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.MicrosoftAccess2002_2003],
						"*.mdb", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"Jet 3.x;\";"), 
					new PbOleDBExternalDatabaseType(
						HmEnumExternalDatabaseTypes.MicrosoftAccess97,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.MicrosoftAccess97],
						"*.mdb", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"Jet 2.x;\";"), 
					new PbOleDBExternalDatabaseType(
						HmEnumExternalDatabaseTypes.MicrosoftAccess2007,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.MicrosoftAccess2007],
						"*.accdb", 
						"Provider=Microsoft.ACE.OLEDB.12.0;"), 
					new PbAutoCADExternalDatabaseType(
						HmEnumExternalDatabaseTypes.Autocad,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.Autocad],
						"",
						""), 
					new PbOleDBMultifileExternalDatabaseType(
						HmEnumExternalDatabaseTypes.dBase5,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.dBase5],
						"*.dbf", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"DBASE 5.0;\";"), 
					new PbDBaseExternalDatabaseType(
						HmEnumExternalDatabaseTypes.dBase5File,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.dBase5File],
						"*.dbf"), 
					new PbOleDBMultifileExternalDatabaseType(
						HmEnumExternalDatabaseTypes.dBase3,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.dBase3],
						"*.dbf", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"DBASE III;\";"), 
					new PbShapeFileExternalDatabaseType(
						HmEnumExternalDatabaseTypes.ShapeFile,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.ShapeFile],
						"*.shp",
						""), 
					new PbDAOExternalDatabaseType(
						HmEnumExternalDatabaseTypes.XLSX,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.XLSX],
						"*.xlsx",
						"Provider=Microsoft.ACE.OLEDB.12.0;Extended Properties=\"Excel 12.0;HDR=YES\";"), 
					new PbDAOExternalDatabaseType(
						HmEnumExternalDatabaseTypes.Excel97,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.Excel97],
						"*.xls", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"Excel 8.0;HDR=Yes;\";"), 
					new PbDAOExternalDatabaseType(
						HmEnumExternalDatabaseTypes.ExcelBiff5,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.ExcelBiff5],
						"*.xls", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"Excel 5.0;HDR=Yes;\";"), 
					new PbDAOExternalDatabaseType(
						HmEnumExternalDatabaseTypes.ExcelBiff4,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.ExcelBiff4],
						"*.xls", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"Excel 4.0;HDR=Yes;\";"), 
					new PbDAOExternalDatabaseType(
						HmEnumExternalDatabaseTypes.ExcelBiff3,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.ExcelBiff3],
						"*.xls", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"Excel 3.0;HDR=Yes;\";"), 
					new PbOleDBMultifileExternalDatabaseType(
						HmEnumExternalDatabaseTypes.HTMLExport,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.HTMLExport],
						"*.html;*.htm", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"HTML Export;\";"), 
					new PbOleDBExternalDatabaseType(
						HmEnumExternalDatabaseTypes.HTMLImport,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.HTMLImport],
						"*.html;*.htm", 
						"Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"HTML Import;\";"),
					new PbOleDBUniversalDataLinkExternalDatabaseType(
						HmEnumExternalDatabaseTypes.OLEDB,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.OLEDB],
						"",
						"Provider=Microsoft.Jet.OLEDB.4.0") 
				});

			// Oracle is appended before the ArcGIS inserts, so it stays last: index 17 without a
			// helper and index 20 with one.
			if (ApplicationSupportsOracle)
			{
				externalDatabaseTypes.Add(
					new PbOracleExternalDatabaseType(
						HmEnumExternalDatabaseTypes.Oracle,
						TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.Oracle],
						"",
						""));
			}

			if (arcGisHelper != null)
			{
				// Puts Geonetwork at index 4 and PersonalGeodatabase at index 5, right after the
				// Access types, which moves Autocad from index 4 to index 6.
				externalDatabaseTypes.InsertRange(4, new object[]{
															 new PbGeonetworkExternalDatabaseType(
																 HmEnumExternalDatabaseTypes.Geonetwork,
																 arcGisHelper,
																 TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.Geonetwork],
																 "",
																 ""),
															 new PbGeodatabaseExternalDatabaseType(
																 HmEnumExternalDatabaseTypes.PersonalGeodatabase,
																 arcGisHelper,
																 TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.PersonalGeodatabase],
																 "",
																 "")
														 });
				// Index 7 counts the two items just inserted, so FileGeodatabase lands after
				// Autocad (now at 6) and before dBase5 (moved to 8). Changing the order of these
				// two inserts would change where the entries end up.
				externalDatabaseTypes.Insert(7, new PbGeodatabaseExternalDatabaseType(
																HmEnumExternalDatabaseTypes.FileGeodatabase,
																arcGisHelper,
																TextManager.Current[mbDataSourceNameBase + HmEnumExternalDatabaseTypes.FileGeodatabase],
																"",
																""));
			}

			// Holds 17 entries, plus 1 when Oracle is enabled and 3 when a helper is given, so at
			// most 21.
			return externalDatabaseTypes;
		}
		/// <summary>
		/// The setter changes the result of all later calls, including those made from other
		/// callers; lists returned earlier keep their contents.
		/// </summary>
		public static bool ApplicationSupportsOracle
		{
			get { return m_appSupportsOracle; }
			set { m_appSupportsOracle = value; }
		}

	}
}
