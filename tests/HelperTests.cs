/*
 * Checks the Common helpers one at a time: Excel files written and read back through EPPlus, grid
 * and save-dialog code run on their own STA thread, the JSON config file, the JSON extensions,
 * DataTable filtering, request signing and byte formatting. Files go to the temp folder under GUID
 * names, so no two tests share one. The save-dialog test answers the modal dialog from a WinForms
 * timer that ticks on the dialog's own thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Common;
using OfficeOpenXml;
using Xunit;

namespace Bmb05106Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Only builds a path. Nothing is created until a helper writes to it.
        /// </summary>
        private static string TempFile(string ext) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);

        [Fact]
        public void Excel_TableWrittenIsReadBack()
        {
            var path = TempFile(".xlsx");
            var table = new DataTable();
            table.Columns.Add("name");
            table.Columns.Add("value");
            table.Rows.Add("weight", "70.5");
            table.Rows.Add("fat", "12");
            ExcelHelper.WriteExcel_Table(table, "data", path);
            // Writing the same sheet name twice must leave one sheet, as the worksheet count below
            // checks.
            ExcelHelper.WriteExcel_Table(table, "data", path); // the sheet is replaced, not doubled

            // Rows and columns count from 1 and row 1 holds the headers, so (2, 1) is the first
            // data cell. An empty cell reads as "".
            Assert.Equal("weight", new ExcelHelper().ReadExcel(path, 2, 1));
            Assert.Equal("", new ExcelHelper().ReadExcel(path, 5, 5));
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                Assert.Equal(1, package.Workbook.Worksheets.Count);
                // The sheet's first row becomes the column names, leaving two data rows.
                var read = ExcelHelper.WorksheetToTable(package.Workbook.Worksheets["data"]);
                Assert.Equal(new[] { "name", "value" }, read.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(2, read.Rows.Count);
                Assert.Equal("12", read.Rows[1][1]);
            }
        }

        [Fact]
        public void Excel_ListWritesColumnsAndChart_UnequalListsLeaveFileAlone()
        {
            var path = TempFile(".xlsx");
            // The first list goes to column A under AdcCnt and the second to column B under
            // AdcData. Three values fill rows 2 to 4, which is the range the chart series must
            // cover.
            ExcelHelper.WriteExcel_List(new List<int> { 1, 2, 3 }, new List<int> { 10, 20, 30 }, path, "adc");
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                var sheet = package.Workbook.Worksheets["adc"];
                Assert.Equal("AdcCnt", sheet.Cells[1, 1].Value);
                Assert.Equal("AdcData", sheet.Cells[1, 2].Value);
                // Convert.ToInt32 lets the check pass whatever numeric type the cell value is read
                // back as.
                Assert.Equal(30, Convert.ToInt32(sheet.Cells[4, 2].Value));
                var series = ((OfficeOpenXml.Drawing.Chart.ExcelChart)sheet.Drawings["chart"]).Series[0];
                Assert.Equal("'adc'!$B$2:$B$4", series.Series);
                Assert.Equal("'adc'!$A$2:$A$4", series.XSeries);
            }
            // Lists of unequal length (two values against one) must leave the existing file byte
            // for byte unchanged. The empty-list call only has to not throw.
            var before = File.ReadAllBytes(path);
            ExcelHelper.WriteExcel_List(new List<int> { 1, 2 }, new List<int> { 5 }, path, "adc");
            ExcelHelper.WriteExcel_List(new List<int>(), new List<int>(), TempFile(".xlsx"), "adc");
            Assert.Equal(before, File.ReadAllBytes(path));
        }

        /// <summary>
        /// Runs the action on a new STA thread, which WinForms controls and dialogs need. Any
        /// exception is caught there and thrown again on the test's thread; otherwise a failed
        /// assert inside would go unseen.
        /// </summary>
        private static void OnUiThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() => { try { action(); } catch (Exception e) { error = e; } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw error;
        }

        [Fact]
        public void Forms_GridToTable()
        {
            OnUiThread(() =>
            {
                // With AllowUserToAddRows off there is no empty new-row line, so the table gets
                // exactly the two rows added.
                var grid = new DataGridView { AllowUserToAddRows = false };
                grid.Columns.Add("id", "Id");
                grid.Columns.Add("kg", "Kg");
                grid.Rows.Add(1, 70.5);
                grid.Rows.Add(2, null);
                // The table takes each column's Name ("kg"), not its header text ("Kg"). A null
                // cell becomes "".
                var table = new ExcelHelper().GetDgvToTable(grid);
                Assert.Equal("kg", table.Columns[1].ColumnName);
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal("70.5", table.Rows[0][1]);
                Assert.Equal("", table.Rows[1][1]);
            });
        }

        /// <summary>Shows the save dialog and presses the button whose text is given.</summary>
        private static string SaveDialogAnswered(string fileName, string button)
        {
            string result = null;
            OnUiThread(() =>
            {
                // SaveFilePathName blocks until the dialog closes. This timer ticks through the
                // dialog's message loop every 300 ms and clicks the button once it appears.
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // Searches only Button controls on forms listed in Application.OpenForms.
                        // The & that marks a shortcut letter is removed before comparing the text.
                        var found = Controls(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == button);
                        if (found == null) continue;
                        // The timer stops before the click, so no later tick clicks again while
                        // the dialog closes.
                        timer.Stop();
                        found.PerformClick();
                        return;
                    }
                };
                timer.Start();
                result = FileHelper.SaveFilePathName(fileName, title: "Save");
                timer.Dispose();
            });
            return result;
        }

        /// <summary>
        /// Lists each control before its children, at every depth, so buttons nested inside panels
        /// are found.
        /// </summary>
        private static IEnumerable<Control> Controls(Control parent)
            => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        [Fact]
        public void Forms_SaveDialogConfirmedAndCancelled()
        {
            var fileName = Guid.NewGuid().ToString("N") + ".xlsx";
            // The dialog returns a full path, so only its end is compared. Cancel gives "".
            Assert.EndsWith(fileName, SaveDialogAnswered(fileName, "Save"));
            Assert.Equal("", SaveDialogAnswered(fileName, "Cancel"));
        }

        [Fact]
        public void JsonConfig_MissingWriteReadDelete()
        {
            var file = TempFile(".json");
            // Asking for a key in a file that does not exist gives "" and creates the file, as the
            // next line checks.
            Assert.Equal("", JsonConfigHelper.ReadConfig("port", file));
            Assert.True(File.Exists(file));
            JsonConfigHelper.WriteConfig("port", "COM3", file);
            JsonConfigHelper.WriteConfig("baud", "9600", file);
            Assert.Equal("COM3", JsonConfigHelper.ReadConfig("port", file));
            // Deleting one key keeps the others in the file.
            JsonConfigHelper.DeleteConfig("port", file);
            Assert.Equal("", JsonConfigHelper.ReadConfig("port", file));
            Assert.Equal("9600", JsonConfigHelper.ReadConfig("baud", file));
        }

        [Fact]
        public void Json_RoundTripAndBadText()
        {
            var json = new Dictionary<string, int> { { "age", 30 } }.ToJson();
            // ToJson writes compact JSON with no spaces.
            Assert.Equal("{\"age\":30}", json);
            Assert.Equal(30, json.FromJson<Dictionary<string, int>>()["age"]);
            // Text that cannot be parsed gives null rather than an exception, and a null object
            // serializes to null.
            Assert.Null("{not json".FromJson<Dictionary<string, int>>());
            Assert.Null(((object)null).ToJson());
        }

        [Fact]
        public void DataTable_FilteredCopy()
        {
            var table = new DataTable();
            table.Columns.Add("id", typeof(int));
            table.Rows.Add(3);
            table.Rows.Add(1);
            table.Rows.Add(2);
            var found = DataTableHelper.GetNewDataTable(table, "id > 1", "id asc");
            Assert.Equal(new[] { 2, 3 }, found.Rows.Cast<DataRow>().Select(r => (int)r["id"]));
            // A filter that matches no row gives null, not an empty table.
            Assert.Null(DataTableHelper.GetNewDataTable(table, "id > 5", ""));
        }

        [Fact]
        public void Sign_SortedParamsAndMd5()
        {
            // Keys are sorted, then written as key=value pairs joined by &.
            Assert.Equal("a=1&b=2", Sign.GetParamSrc(new Dictionary<string, string> { { "b", "2" }, { "a", "1" } }));
            // The MD5 digest comes out as uppercase hex. Text of only white space gives null.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Sign.GetMd5("abc"));
            Assert.Null(Sign.GetMd5(" "));
        }

        [Fact]
        public void ConvertHelper_FormatsBytesAndReadsBits()
        {
            // Each byte becomes two uppercase hex digits followed by two spaces, the last one
            // included.
            Assert.Equal("0A  FF  ", ConvertHelper.ByteArrayToString(new List<byte> { 0x0A, 0xFF }));
            // Bits count from 0 at the lowest: 0x05 is 101 in binary, so bit 2 is set and bit 1 is
            // clear. Bit 8 lies outside a byte, so even 0xFF gives false.
            Assert.True(ConvertHelper.GetBit(0x05, 2));
            Assert.False(ConvertHelper.GetBit(0x05, 1));
            Assert.False(ConvertHelper.GetBit(0xFF, 8));
        }
    }
}
