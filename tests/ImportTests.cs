/*
 * Tests importing pipe break data from external sources. Sources are CSV files under several
 * source types, shapefiles, a dBase table and a hand-built XLSX workbook, all written to a
 * per-test temp folder that Dispose deletes. Link picks the source type, keys the first table on
 * Label and maps columns to pipe fields. The link is then synchronized directly through Sync,
 * through the wizard model's ForgeModel, or through the wizard form itself. The constructor resets
 * the serializer's static options and silences message boxes, so each test starts from the same
 * settings. Tests read values back per pipe and alternative and count messages in the import
 * status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using Syrofen.Domain;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Mapping.Support;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Support;
using Syrofen.Water.PipeBreak.Application.Import;
using Syrofen.Water.PipeBreak.Forms.Import;
using Syrofen.Water.PipeBreak.Library.Import;
using Syrofen.Water.PipeBreak.Support.Import;
using Xunit;

namespace Syrofen.Water.PipeBreak.Tests
{
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// Header of the CSV Forge writes: key column Label, then breaks, local-history flag,
        /// history length, group ID and cost of a break.
        /// </summary>
        private const string Standard = "Label,Breaks,Local,History,Group,Cost";
        private readonly TestModel m_model = new TestModel();
        /// <summary>
        /// A new GUID for each test instance keeps each test's files apart and lets Dispose delete
        /// the whole folder.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "PipeBreakImport" + Guid.NewGuid().ToString("N"));

        public ImportTests()
        {
            Directory.CreateDirectory(m_folder);
            // The wizard's settings file lives here; CommitKeepsTheConnectionAndTableFormat
            // overwrites PipeBreakImport.xml in this folder.
            m_model.ApplicationModel.Description.LocalUserSettingsDirectory = m_folder;
            // Message boxes are swallowed so no test blocks on a dialog.
            MessageBoxLibrary.Handler = (m, c) => { };
            // These settings are static and survive between tests. Each constructor sets them
            // back: format 0, notifications on, a custom break count of 10, and ForAllBreaks off.
            PbExternalDatabaseSerializer.TableFormat = 0;
            PbExternalDatabaseSerializer.UseNotifications = true;
            PbExternalDatabaseSerializer.ForCustomBreakCount = true;
            PbExternalDatabaseSerializer.BreakCount = 10;
            PbExternalDatabaseSerializer.ForAllBreaks = false;
        }

        public void Dispose()
        {
            // Recursive delete removes every file the test wrote.
            Directory.Delete(m_folder, true);
        }

        private string Write(string aName, params string[] aLines)
        {
            string fileName = Path.Combine(m_folder, aName);
            File.WriteAllLines(fileName, aLines);
            return fileName;
        }

        /// <summary>
        /// Points the link at a source of the type given and maps its first table: "Column=Field".
        /// </summary>
        private IExternalDatabaseLink Link(IExternalDatabaseLink aLink, HmEnumExternalDatabaseTypes aType, string aSource, params string[] aMap)
        {
            // Takes, from the available source types, the one whose EnumID matches; First throws
            // if that type isn't offered.
            aLink.ExternalDatabaseType = PbExternalDatabaseLibrary.AvailableExternalDatabaseTypes(new SyrofenArcGisHelper())
                .Cast<IExternalDatabaseType>().First(t => t.EnumID == aType);
            aLink.ExternalDataSource = aSource;
            // Only the first table is used; it is selected and keyed on the Label column.
            IExternalTableLink table = (IExternalTableLink)aLink.ExternalTableLinks[0];
            table.Selected = true;
            table.KeyField = "Label";
            // With no map given, Breaks maps to PipeBreak_Breaks. Each entry is split at '=' into
            // column and field name, so "Date=<None>" pairs Date with the name <None>.
            foreach (string map in aMap.DefaultIfEmpty("Breaks=PipeBreak_Breaks"))
            {
                table.ExternalFieldLinks.Add(new HmExternalFieldLink(map.Split('=')[0], map.Split('=')[1]));
            }
            return aLink;
        }

        private IExternalDatabaseLink Link(HmEnumExternalDatabaseTypes aType, string aSource, params string[] aMap)
        {
            return Link(new PbExternalDatabaseLink(m_model.Project, false, new SyrofenArcGisHelper()), aType, aSource, aMap);
        }

        private StatusManager Sync(IExternalDatabaseLink aLink, TableFormatType aFormat = TableFormatType.PipeBreakTable)
        {
            // The status manager collects the import's messages, which tests search for text.
            StatusManager status = new StatusManager("Import", string.Empty, null);
            ((IPbDataSynchronizer)aLink.GetSynchronizer(SyncDirection.In)).SynchronizeModel(m_model.Project, status, null, null, new SyrofenArcGisHelper(), aFormat,
                PbExternalDatabaseSerializer.UseNotifications, PbExternalDatabaseSerializer.ForCustomBreakCount, PbExternalDatabaseSerializer.BreakCount, PbExternalDatabaseSerializer.ForAllBreaks);
            return status;
        }

        private PipeBreakWizardFormModel Wizard(bool aIsAlternativeImport = false, int aAlternativeID = 0)
        {
            // With aIsAlternativeImport the given alternative takes the rows. Otherwise
            // ForgeModel's analysis ID decides, or the active scenario when that ID is 0.
            return new PipeBreakWizardFormModel(m_model.ApplicationModel, m_model.Project, null, aIsAlternativeImport, aAlternativeID, new FeatureManager());
        }

        /// <summary>
        /// Runs the wizard's import; the status window it shows is closed once it is up.
        /// </summary>
        private bool Forge(PipeBreakWizardFormModel aWizard, int aAnalysisID, int aTableFormat, params string[] aMap)
        {
            // P-1 has every column filled. P-4 has the word "no" as its flag and blank history and
            // cost, so the mapped fields show how words and blanks are read.
            Link(aWizard.ExternalDatabaseLink, HmEnumExternalDatabaseTypes.MicrosoftAccess2003,
                Write("Breaks.csv", Standard, "P-1,9,true,7,202,1234", "P-4,8,no,,201,"), aMap);
            // ForgeModel shows a modal status window. Each idle pass closes every modal form, so
            // the call returns instead of waiting for a user.
            EventHandler close = (s, e) => System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            System.Windows.Forms.Application.Idle += close;
            try
            {
                return aWizard.ForgeModel(null, null, aAnalysisID, aTableFormat);
            }
            finally
            {
                // The handler is removed even if the import throws, so it can't close forms in
                // later tests.
                System.Windows.Forms.Application.Idle -= close;
            }
        }

        private object Value(string aField, int aPipeID, int aAlternativeID = TestModel.BasePipeBreak)
        {
            return m_model.PipeValue(aField, aPipeID, aAlternativeID);
        }

        [Fact]
        public void AnalysisImportWritesTheRepresentativeScenarioAndRestoresTheActiveOne()
        {
            // Future is active while the analysis' representative scenario is Base, and the undo
            // stack holds one action before the import.
            m_model.DataSet.ActiveScenarioID = TestModel.FutureScenario;
            m_model.UndoManager.AddAction(new CompositeUndoableAction("Edit"));

            // All five columns are mapped; Forge returns ForgeModel's success flag.
            Assert.True(Forge(Wizard(), TestModel.Analysis, 0, "Breaks=PipeBreak_Breaks", "Local=PipeBreak_UseLocalLengthPipeHistory",
                "History=PipeBreak_LengthPipeHistory", "Group=PipeBreak_PipeBreakGroupID", "Cost=PipeBreak_CostOfBreak"));

            // The analysis' representative scenario is Base: its alternative takes the rows.
            Assert.Equal(new object[] { 9, true, 7d, 202, 1234d, 8, false, 201 }, new[] { Value("PipeBreak_Breaks", 101), Value("PipeBreak_UseLocalLengthPipeHistory", 101),
                Value("PipeBreak_LengthPipeHistory", 101), Value("PipeBreak_PipeBreakGroupID", 101), Value("PipeBreak_CostOfBreak", 101),
                Value("PipeBreak_Breaks", 104), Value("PipeBreak_UseLocalLengthPipeHistory", 104), Value("PipeBreak_PipeBreakGroupID", 104) });
            // P-4's blank cost cell leaves its cost at 8000. The Future alternative keeps P-1 at
            // 6.
            Assert.Equal(8000d, Value("PipeBreak_CostOfBreak", 104));
            Assert.Equal(6, Value("PipeBreak_Breaks", 101, TestModel.FuturePipeBreak));
            // After the import Future is active again and the undo stack is empty.
            Assert.Equal(TestModel.FutureScenario, m_model.DataSet.ActiveScenarioID);
            Assert.Equal(0, m_model.UndoManager.Count);

            // With no analysis the active scenario takes the rows and stays active.
            Assert.True(Forge(Wizard(), 0, 0));
            Assert.Equal(9, Value("PipeBreak_Breaks", 101, TestModel.FuturePipeBreak));
            Assert.Equal(TestModel.FutureScenario, m_model.DataSet.ActiveScenarioID);
        }

        /// <summary>
        /// Page 1 as a user works it: a table with WHERE on, then a source type with no source yet.
        /// </summary>
        [Fact]
        public void WhereBoxTurnsOffWhenTheNewSourceHasNoTable()
        {
            PipeBreakWizardFormModel model = Wizard();
            // A source is set first so that the WHERE box can be checked.
            model.ExternalDatabaseLink.ExternalDataSource = Write("Where.csv", "Label,Breaks", "P-1,17");
            using (PipeBreakWizardForm form = new PipeBreakWizardForm(model, TestModel.Analysis))
            {
                form.Show();
                CheckBox where = (CheckBox)form.Controls.Find("checkBoxWhere", true)[0];
                ComboBox types = (ComboBox)form.Controls.Find("comboBoxDatabaseType", true)[0];
                where.Checked = true;
                // Focus moves to the type combo before the index changes, as when a user picks a
                // new type. The next type clears the source, and with no table the WHERE box is
                // disabled and unchecked.
                form.ActiveControl = types;
                types.SelectedIndex = types.SelectedIndex + 1;

                Assert.Equal(string.Empty, model.ExternalDatabaseLink.ExternalDataSource);
                Assert.False(where.Enabled);
                Assert.False(where.Checked);
            }
        }

        /// <summary>
        /// The wizard form walked as a user would: Next, Next, Finish on a source whose key and
        /// breaks columns are mapped; the status window it shows is closed once it is up.
        /// </summary>
        [Fact]
        public void WizardFormImportsIntoTheAnalysisOnFinish()
        {
            PipeBreakWizardFormModel model = Wizard();
            IExternalDatabaseLink link = model.ExternalDatabaseLink;
            // Two rows, for P-1 and P-2. The Breaks field link already exists on the table, as
            // Single requires, and is only given its domain field.
            link.ExternalDataSource = Write("Wizard.csv", "Label,Breaks", "P-1,17", "P-2,18");
            IExternalTableLink table = (IExternalTableLink)link.ExternalTableLinks[0];
            table.Selected = true;
            table.KeyField = "Label";
            table.ExternalFieldLinks.Cast<HmExternalFieldLink>().Single(f => f.ExternalFieldName == "Breaks").DomainFieldName = "PipeBreak_Breaks";
            // Closes the modal status window on idle, as Forge does, so Finish can return.
            EventHandler close = (s, e) => System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            System.Windows.Forms.Application.Idle += close;
            try
            {
                using (PipeBreakWizardForm form = new PipeBreakWizardForm(model, TestModel.Analysis))
                {
                    form.Show();
                    // Next, Next and Finish walk the wizard's pages. Finish runs the import and
                    // leaves DialogResult.OK.
                    foreach (string button in new[] { "buttonNext", "buttonNext", "buttonFinish" })
                    {
                        ((Button)form.Controls.Find(button, true)[0]).PerformClick();
                    }
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
            }
            finally
            {
                System.Windows.Forms.Application.Idle -= close;
            }
            // P-3 isn't in the file, so its breaks stay at 1.
            Assert.Equal(new object[] { 17, 18, 1 }, new[] { Value("PipeBreak_Breaks", 101), Value("PipeBreak_Breaks", 102), Value("PipeBreak_Breaks", 103) });
        }

        [Fact]
        public void AlternativeImportWritesTheGivenAlternative()
        {
            // Imports into the Future Pipe Break alternative, with no analysis.
            Assert.True(Forge(Wizard(true, TestModel.FuturePipeBreak), 0, 0));

            // Only Future changes: Base keeps P-1 at 4, and the Base scenario still uses the Base
            // alternative.
            Assert.Equal(9, Value("PipeBreak_Breaks", 101, TestModel.FuturePipeBreak));
            Assert.Equal(4, Value("PipeBreak_Breaks", 101));
            Assert.Equal(TestModel.BasePipeBreak, m_model.DataSet.ScenarioOf(TestModel.BaseScenario).AlternativeID("PipeBreak"));
        }

        [Theory]
        [InlineData(true, true, false, 2)]
        [InlineData(true, false, true, 3)]
        [InlineData(false, true, false, 0)]
        public void BreakHistoryCountsRowsAndWarnsOfMissingPipes(bool aNotify, bool aCustom, bool aAll, int aWarnings)
        {
            // Rows are P-1 three times, P-2 once, and unknown labels X-1 twice, X-2 and X-3 once
            // each. Each case gives 2, 3 or, with notifications off, 0 warnings.
            PbExternalDatabaseSerializer.UseNotifications = aNotify;
            PbExternalDatabaseSerializer.ForCustomBreakCount = aCustom;
            PbExternalDatabaseSerializer.ForAllBreaks = aAll;
            PbExternalDatabaseSerializer.BreakCount = 2;
            string source = Write("History.csv", "Label,Date", "P-1,2001", "P-1,2003", "X-1,2004", "P-2,2005", "X-2,2006", "P-1,2007", "X-3,2008", "X-1,2009");

            // Date is paired with <None>. The counts asserted below are the number of rows for
            // each label, and absent P-3 keeps 1.
            StatusManager status = Sync(Link(HmEnumExternalDatabaseTypes.MicrosoftAccess2003, source, "Date=<None>"), TableFormatType.PipeBreakHistory);

            Assert.Equal(new object[] { 3, 1, 1 }, new[] { Value("PipeBreak_Breaks", 101), Value("PipeBreak_Breaks", 102), Value("PipeBreak_Breaks", 103) });
            Assert.Equal(aWarnings, status.MessageManager.Messages.Count(m => m.Text.Contains("no such pipe")));
        }

        [Fact]
        public void BreakHistoryShapefileThroughTheWizardGivesEachPipeItsRowCount()
        {
            string shp = Path.Combine(m_folder, "History.shp");
            // Seven features: P-1 three times, P-4 twice, and P-2 and unknown X-1 once each.
            Shapefile.WriteAllFeatures(new[] { "P-1", "P-2", "P-1", "X-1", "P-4", "P-1", "P-4" }.Select(l => new Feature(
                new LineString(new[] { new Coordinate(0, 0), new Coordinate(10, 5) }), new AttributesTable { { "Label", l } })), shp, null, null);
            PipeBreakWizardFormModel wizard = Wizard();
            Link(wizard.ExternalDatabaseLink, HmEnumExternalDatabaseTypes.ShapeFile, shp, "Label=<None>");
            // Format 1 reads the table as break history, as the counts below show, and ForgeModel
            // gets 1 too.
            wizard.TableFormat = 1;
            EventHandler close = (s, e) => System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            System.Windows.Forms.Application.Idle += close;
            try
            {
                Assert.True(wizard.ForgeModel(null, null, TestModel.Analysis, 1));
            }
            finally
            {
                System.Windows.Forms.Application.Idle -= close;
            }

            // Each pipe's breaks equal its row count: P-1 3, P-2 1, P-4 2.
            Assert.Equal(new object[] { 3, 1, 2 }, new[] { Value("PipeBreak_Breaks", 101), Value("PipeBreak_Breaks", 102), Value("PipeBreak_Breaks", 104) });
        }

        [Fact]
        public void StandardTablesAddNewKeysAndReportRepeatedOnes()
        {
            string shp = Path.Combine(m_folder, "New.shp");
            // The shapefile brings the new label P-92 and P-1 twice, first with 24 and then with
            // 30.
            Shapefile.WriteAllFeatures(new[] { Tuple.Create("P-92", 32), Tuple.Create("P-1", 24), Tuple.Create("P-1", 30) }.Select(r => new Feature(
                new LineString(new[] { new Coordinate(0, 0), new Coordinate(10, 5) }), new AttributesTable { { "Label", r.Item1 }, { "Breaks", r.Item2 } })), shp, null, null);
            // Each entry pairs a source type and file with the new label it brings and that
            // label's breaks. Each file also repeats one existing key.
            var sources = new[]
            {
                Tuple.Create(HmEnumExternalDatabaseTypes.MicrosoftAccess2003, Write("New.csv", "Label,Breaks", "P-91,31", "P-3,5", "P-3,6"), "P-91", 31),
                Tuple.Create(HmEnumExternalDatabaseTypes.ShapeFile, shp, "P-92", 32),
                Tuple.Create(HmEnumExternalDatabaseTypes.Geonetwork, Write("Network.csv", "Label,Breaks", "P-93,33", "P-2,25", "P-2,26"), "P-93", 33),
            };
            IDomainDataSetSearch search = m_model.DataSet;
            foreach (var source in sources)
            {
                IExternalDatabaseLink link = Link(source.Item1, source.Item2);
                // AddElements lets rows with unknown labels create pipes.
                link.SyncOptions.AddElements = true;

                StatusManager status = Sync(link);

                // Finds the added element by label among the IDs of element manager 69; Single
                // fails if the label is missing or doubled.
                int added = m_model.DataSet.DomainElementManager(69).ElementIDs().Single(id => search.GetLabelForDomainElementID(id) == source.Item3);
                Assert.Equal(source.Item4, Value("PipeBreak_Breaks", added));
                // The repeated key in each file yields exactly one message.
                Assert.Single(status.MessageManager.Messages, m => m.Text.Contains("the key is repeated"));
            }
            // The shapefile's repeated row is skipped.
            Assert.Equal(24, Value("PipeBreak_Breaks", 101));
        }

        [Fact]
        public void WhereClauseLimitsTheRowsAndABlankKeyIsReported()
        {
            // The third row has a blank key and Zone North. The WHERE clause keeps only North
            // rows.
            IExternalDatabaseLink link = Link(HmEnumExternalDatabaseTypes.HTMLImport, Write("Zones.csv", "Label,Breaks,Zone", "P-1,11,North", "P-2,12,South", ",13,North"));
            IExternalTableLink table = (IExternalTableLink)link.ExternalTableLinks[0];
            table.UseWhereClause = true;
            table.WhereClause = "Zone = 'North'";

            StatusManager status = Sync(link);

            // North P-1 gets 11, and South P-2 keeps 2. The blank-key row is reported, and the
            // import notes the WHERE clause.
            Assert.Equal(new object[] { 11, 2 }, new[] { Value("PipeBreak_Breaks", 101), Value("PipeBreak_Breaks", 102) });
            Assert.Contains(status.MessageManager.Messages, m => m.Text.Contains("the key is blank"));
            Assert.Contains(status.MessageManager.Messages, m => m.Text.Contains("WHERE clause"));
        }

        [Fact]
        public void CommitKeepsTheConnectionAndTableFormat()
        {
            // Commit saves format 1 and the Local map. The static format is then set back to 0, so
            // the reopened wizard's 1 can only come from the saved settings.
            PipeBreakWizardFormModel wizard = Wizard();
            wizard.TableFormat = 1;
            Forge(wizard, TestModel.Analysis, 1, "Local=PipeBreak_UseLocalLengthPipeHistory");
            wizard.Commit();
            PbExternalDatabaseSerializer.TableFormat = 0;

            PipeBreakWizardFormModel reopened = Wizard();
            Assert.Equal(1, reopened.TableFormat);
            Assert.Equal(wizard.ExternalDatabaseLink.ExternalDataSource, reopened.ExternalDatabaseLink.ExternalDataSource);
            IExternalTableLink table = (IExternalTableLink)reopened.ExternalDatabaseLink.ExternalTableLinksSelected[0];
            // The saved link keeps its field map, shown as "column -> field".
            Assert.Equal("Local -> PipeBreak_UseLocalLengthPipeHistory", table.ExternalFieldLinks[0].ToString());

            PbExternalDatabaseSerializer.TableFormat = 1;
            // A settings file with no wizard entries makes a new wizard use format 0, even with
            // the static format at 1.
            File.WriteAllText(Path.Combine(m_folder, "PipeBreakImport.xml"), "<ProjectSettings />");
            Assert.Equal(0, Wizard().TableFormat);
        }

        [Fact]
        public void EachSourceTypeReachesItsSynchronizer()
        {
            string dbf = Path.Combine(m_folder, "Breaks.dbf");
            // dBase table with a text Label column and an integer Breaks column, holding one row
            // for P-1.
            using (DbfWriter writer = new DbfWriter(dbf, new List<DbfField> { DbfField.Create("Label", typeof(string)), DbfField.Create("Breaks", typeof(int)) }, null))
            {
                writer.Write(new Dictionary<string, object> { { "Label", "P-1" }, { "Breaks", 21 } });
            }
            string shp = Path.Combine(m_folder, "Mains.shp");
            // One-line shapefile for P-1 with 24 breaks; its geometry is checked after the loop.
            Shapefile.WriteAllFeatures(new[] { new Feature(new LineString(new[] { new Coordinate(0, 0), new Coordinate(10, 5) }), new AttributesTable(new Dictionary<string, object> { { "Label", "P-1" }, { "Breaks", 24 } })) }, shp, null, null);
            // Each entry gives a source type, its file, the expected synchronizer type and the
            // breaks written to P-1. The values differ so each sync shows it ran.
            var sources = new[]
            {
                Tuple.Create(HmEnumExternalDatabaseTypes.Autocad, Write("Layer.csv", "Label,Breaks", "P-1,20"), typeof(PbDataSynchronizer), 20),
                Tuple.Create(HmEnumExternalDatabaseTypes.dBase5File, dbf, typeof(PbDataSynchronizer), 21),
                Tuple.Create(HmEnumExternalDatabaseTypes.XLSX, Workbook("Label", "Breaks", "P-1", "22"), typeof(PbDataSynchronizer), 22),
                Tuple.Create(HmEnumExternalDatabaseTypes.Geonetwork, Write("Network.csv", "Label,Breaks", "P-1,23"), typeof(PbGeonetworkDataSynchronizer), 23),
                Tuple.Create(HmEnumExternalDatabaseTypes.ShapeFile, shp, typeof(PbGeodatabaseDataSynchronizer), 24),
            };
            foreach (var source in sources)
            {
                IExternalDatabaseLink link = Link(source.Item1, source.Item2);
                // The generic types share PbDataSynchronizer, while Geonetwork and shapefile
                // sources get their own types.
                Assert.IsType(source.Item3, link.GetSynchronizer(SyncDirection.In));
                Sync(link);
                Assert.Equal(source.Item4, Value("PipeBreak_Breaks", 101));
            }
            // P-1's geometry reads as the shapefile line's coordinates.
            Assert.Equal("0 0, 10 5", m_model.DataSet.FieldTypeNamed("HMIGeometry").GetValue(0, 101));
        }

        /// <summary>
        /// A workbook with one sheet of two columns: header, then rows (the second column numbers).
        /// </summary>
        private string Workbook(params string[] aCells)
        {
            // Builds a minimal XLSX package by hand: content types, package and workbook
            // relationships, and one sheet named Breaks.
            string fileName = Path.Combine(m_folder, "Breaks.xlsx");
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main", package = "http://schemas.openxmlformats.org/package/2006/relationships",
                relationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // aCells is read in pairs per row. Row 1 holds two inline-string headers; later rows
            // hold an inline-string label and a numeric value. Label, Breaks, P-1, 22 gives A1
            // Label, B1 Breaks, A2 P-1, B2 22.
            string rows = string.Concat(Enumerable.Range(0, aCells.Length / 2).Select(r => string.Format(
                "<row r=\"{0}\"><c r=\"A{0}\" t=\"inlineStr\"><is><t>{1}</t></is></c>{2}</row>", r + 1, aCells[2 * r],
                r == 0 ? "<c r=\"B1\" t=\"inlineStr\"><is><t>" + aCells[1] + "</t></is></c>" : "<c r=\"B" + (r + 1) + "\"><v>" + aCells[2 * r + 1] + "</v></c>")));
            var parts = new Dictionary<string, string>
            {
                { "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>" },
                { "_rels/.rels", "<Relationships xmlns=\"" + package + "\"><Relationship Id=\"rId1\" Type=\"" + relationship + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>" },
                { "xl/workbook.xml", "<workbook xmlns=\"" + main + "\" xmlns:r=\"" + relationship + "\"><sheets><sheet name=\"Breaks\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>" },
                { "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + package + "\"><Relationship Id=\"rId1\" Type=\"" + relationship + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>" },
                { "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"" + main + "\"><sheetData>" + rows + "</sheetData></worksheet>" },
            };
            // Each part becomes its own zip entry, and disposing the archive finishes the file.
            using (ZipArchive zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> part in parts)
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                    {
                        writer.Write(part.Value);
                    }
                }
            }
            return fileName;
        }
    }
}
