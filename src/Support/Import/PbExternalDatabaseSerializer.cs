/*
 * Saves and loads a pipe-break connection settings file. The file holds the connection manager
 * together with a settings element carrying five import options, and those options live in static
 * properties shared by every serializer in the process. SerializeManager backs up the target file,
 * then registers the manager and the element and writes them. DeserializeManager always starts
 * from a fresh manager. If the file exists, it reads the file and then copies the element's values
 * into the statics. Failures in either direction are traced and shown as a warning instead of
 * being rethrown. The wait cursor is reset in a finally block.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Syrofen.Support.User;

using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Support;
using Syrofen.Support.Library;
using Syrofen.Support.Storage;
using Syrofen.Support.Support;

namespace Syrofen.Water.PipeBreak.Support.Import
{
	public class PbExternalDatabaseSerializer : HmExternalDatabaseSerializer
	{
		public PbExternalDatabaseSerializer(HmExternalDBConnectionManager anexdbmgr, IDomainProject project, bool isStandAloneObserving,
			ISyrofenArcGisHelper arcGisHelper)
			: base(anexdbmgr, project, isStandAloneObserving, arcGisHelper, new SnapshotDiffPreviewOptionsElement())
		{ }

		#region HmExternalDatabaseSerializer implementation

		public override void SerializeManager(string afilename)
		{
			Cursor.Current = Cursors.WaitCursor;

			// The backup is taken before the file is overwritten and outside the try, so an error
			// here is not turned into a warning.
			FileLibrary.CreateBackupFile(afilename, false);

			try
			{
				// Both methods use the same storage name and register the manager first, then the
				// settings element, so writing and reading line up.
				var storageFile = new ExternalDatabaseStorageFile("ProjectSettings", afilename);
				var storageManager = new ExternalDatabaseStorageManager(storageFile);
				
				//register the item(s) to be serialized
				storageManager.Register(ExternalDBConnectionManager);

				// Snapshots the current static option values into the element being written.
				var importSettingsElement = new PipeBreakImportSettingsElement(
					TableFormat, UseNotifications, ForCustomBreakCount, BreakCount, ForAllBreaks);
				storageManager.Register(importSettingsElement);

				storageManager.Write(DefaultStorageWriteContext);
			}
			catch (Exception ex)
			{
				TraceLibrary.WriteLine(HmTraceLevel.Error, this, "SerializeManager", ex);
				MessageBoxLibrary.ShowWarning(TextManager.Current["MBErrorSavingConnections", ex.Message], TextManager.Current["MBName"]);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		public override void DeserializeManager(string afilename)
		{
			// The manager is replaced before the file check. A missing file therefore yields an
			// empty manager and returns before the finally block, leaving the static options
			// unchanged.
			ExternalDBConnectionManager = NewExternalDBConnectionManager(Project, IsStandAloneObserving, ArcGISHelper);
			if (!File.Exists(afilename))
				return;

			var storageFile = new ExternalDatabaseStorageFile("ProjectSettings", afilename);
			var storageManager = new ExternalDatabaseStorageManager(storageFile);

			//register the item(s) to be deserialized
			storageManager.Register(ExternalDBConnectionManager);
			// These values are the defaults used when the file holds no import settings; they are
			// copied back to the statics below.
			var storageElement = new PipeBreakImportSettingsElement(0, true, true, 10, false);
			storageManager.Register(storageElement);

			Cursor.Current = Cursors.WaitCursor;

			try
			{
				storageManager.Read();
			}

			catch (Exception ex)
			{
				TraceLibrary.WriteLine(HmTraceLevel.Error, this, "DeserializeManager", ex);
				// After a failed read, the partly loaded manager is dropped for an empty one.
				ExternalDBConnectionManager = NewExternalDBConnectionManager(Project, IsStandAloneObserving, ArcGISHelper);
				MessageBoxLibrary.ShowWarning(TextManager.Current["MBErrorLoadingConnections", ex.Message], TextManager.Current["MBName"]);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				// This runs in finally, so the options are set from the element even after a failed
				// read, in which case it holds the defaults.
				TableFormat = storageElement.TableFormat;
				UseNotifications = storageElement.UseNotifications;
				ForCustomBreakCount = storageElement.UseCustomBreakCount;
				BreakCount = storageElement.BreakCount;
				ForAllBreaks = storageElement.UseAllBreaks;
			}
		}

		#endregion

		#region Private vars

		/// <summary>
		/// These statics are shared across all instances and last for the whole process. Their
		/// initial values match the defaults passed to the element in DeserializeManager: 0, true,
		/// true, 10 and false.
		/// </summary>
		static int m_intTableFormat;
		static bool m_boolNotifications = true;
		static bool m_boolForCustomBreakCount = true;
		static bool m_boolForAllBreaks = false;
		static int m_intBreakCount = 10;

		#endregion

		#region Properties

		public static int TableFormat
		{
			get { return m_intTableFormat; }
			set { m_intTableFormat = value; }
		}

		public static bool UseNotifications
		{
			get { return m_boolNotifications; }
			set { m_boolNotifications = value; }
		}

		public static bool ForCustomBreakCount
		{
			get { return m_boolForCustomBreakCount; }
			set { m_boolForCustomBreakCount = value; }
		}

		public static int BreakCount
		{
			get { return m_intBreakCount; }
			set { m_intBreakCount = value; }
		}

		public static bool ForAllBreaks
		{
			get { return m_boolForAllBreaks; }
			set { m_boolForAllBreaks = value; }
		}

		#endregion

		/// <summary>
		/// Fresh managers created during deserialization are pipe-break managers, so their links
		/// and serializers stay pipe-break too.
		/// </summary>
		protected override HmExternalDBConnectionManager NewExternalDBConnectionManager(
			IDomainProject m_project, bool m_isStandAloneObserving, ISyrofenArcGisHelper m_ArcGisHelper)
		{
			return new PbExternalDBConnectionManager(m_project, m_isStandAloneObserving, m_ArcGisHelper);
		}

	}

}
