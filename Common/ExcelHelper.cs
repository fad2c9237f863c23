/*
 * Writes either a DataTable, or a pair of integer lists with a line chart, into one worksheet of
 * an .xlsx file, and reads cells or whole sheets back as text. Both writers take the same path:
 * they load any workbook already at the path, replace the named sheet, fill the cells, apply the
 * shared sheet style and save over the file. AddChart and ExcelSheetStyle are called only by the
 * writers. The reading helpers work on their own and turn every cell value into a string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;
using OfficeOpenXml.Style;

namespace Common
{
    public class ExcelHelper
    {
        /// <summary>
        /// 写入Datatable到excel中
        /// </summary>
        public static void WriteExcel_Table(DataTable dataTable, string sheetName, string path)
        {
            // Loading from the path keeps the other sheets of an existing workbook; only the sheet
            // with this name is dropped and rebuilt.
            var objPackage = new ExcelPackage(new FileInfo(path));
            if (objPackage.Workbook.Worksheets[sheetName] != null)
            {
                objPackage.Workbook.Worksheets.Delete(sheetName);
            }
            var excelWorksheet = objPackage.Workbook.Worksheets.Add(sheetName);
            //表头
            var serialRow = 1;
            var serialColumn = 1;
            for (var i = 0; i < dataTable.Columns.Count; i++)
            {
                excelWorksheet.Cells[serialRow, serialColumn + i].Value = dataTable.Columns[i].ColumnName;
                excelWorksheet.Cells[serialRow, serialColumn + i].Style.Font.Name = "Microsoft YaHei Light";
                excelWorksheet.Cells[serialRow, serialColumn + i].Style.Font.Bold = false;
                excelWorksheet.Cells[serialRow, serialColumn + i].Style.Font.Size = 10;
                // AutoFit runs while only the header cell of the column is filled, so the column
                // width follows the column name.
                excelWorksheet.Column(serialColumn + i).AutoFit();
            }
            serialRow++;
            //写入内容
            for (var i = 0; i < dataTable.Rows.Count; i++)
            {
                for (var j = 0; j < dataTable.Columns.Count; j++)
                {
                    // DataTable row i lands on sheet row i + 2 and column j on sheet column j + 1,
                    // because row 1 holds the header.
                    excelWorksheet.Cells[serialRow + i, serialColumn + j].Value = dataTable.Rows[i][j];
                }
                excelWorksheet.Row(serialRow + i).CustomHeight = true;
            }
            ExcelSheetStyle(excelWorksheet);
            // FileMode.Create creates or truncates the file, and SaveAs writes the whole package,
            // including the untouched sheets, back to the same path.
            var file = new FileStream(path, FileMode.Create);
            try
            {
                objPackage.SaveAs(file);
            }
            finally
            {
                file.Close();
                file.Dispose();
                excelWorksheet.Dispose();
                objPackage.Dispose();
            }
            GC.Collect();
        }

        /// <summary>
        /// 写入List中到excel中
        /// </summary>
        public static void WriteExcel_List(List<int> dataX, List<int> dataY, string path, string sheetName, string xName = "AdcCnt", string yName = "AdcData")
        {
            // Nothing is written, and the file is not touched, when either list is empty or the
            // two lengths differ.
            if (dataX.Count == 0 || dataY.Count == 0 || dataX.Count != dataY.Count) return;
            var objPackage = new ExcelPackage(new FileInfo(path));
            if (objPackage.Workbook.Worksheets[sheetName] != null)
            {
                objPackage.Workbook.Worksheets.Delete(sheetName);
            }
            var excelWorksheet = objPackage.Workbook.Worksheets.Add(sheetName);

            excelWorksheet.Cells[1, 1].Value = xName;
            excelWorksheet.Cells[1, 2].Value = yName;
            excelWorksheet.Column(1).AutoFit();
            excelWorksheet.Column(2).AutoFit();

            for (int i = 0; i < dataX.Count; i++)
            {
                excelWorksheet.Cells[2 + i, 1].Value = dataX[i];
                excelWorksheet.Cells[2 + i, 2].Value = dataY[i];
                excelWorksheet.Row(2 + i).CustomHeight = true;
            }
            // The chart title is left empty; the axis titles reuse the two column headers.
            var excelChart = AddChart(excelWorksheet, string.Empty, xName, yName);
            // With n points the data sits in rows 2 to n + 1, so 3 points give the x range A2:A4
            // and the y range B2:B4.
            var xAddr = excelWorksheet.Cells[2, 1, dataX.Count + 1, 1];
            var yAddr = excelWorksheet.Cells[2, 2, dataX.Count + 1, 2];
            // The y values are plotted against the x values as one line series, whose name is read
            // from cell B1 (the yName header).
            excelChart.Series.Add(yAddr, xAddr).HeaderAddress = excelWorksheet.Cells[1, 2];

            ExcelSheetStyle(excelWorksheet);
            var file = new FileStream(path, FileMode.Create);
            try
            {
                objPackage.SaveAs(file);
            }
            finally
            {
                file.Close();
                file.Dispose();
                excelWorksheet.Dispose();
                objPackage.Dispose();
            }
            GC.Collect();
        }

        /// <summary>
        /// Hides the grid lines, gives every cell a solid sky-blue fill, and adds one line chart
        /// named "chart" with a legend and unbolded titles. The chart is 1200 by 600 pixels and
        /// placed 5 pixels from the top and 150 from the left; the caller adds the series.
        /// </summary>
        private static ExcelChart AddChart(ExcelWorksheet excelWorksheet, string title, string titleX, string titleY)
        {
            excelWorksheet.View.ShowGridLines = false;
            excelWorksheet.Cells.Style.Fill.PatternType = ExcelFillStyle.Solid;
            excelWorksheet.Cells.Style.Fill.BackgroundColor.SetColor(Color.SkyBlue);
            var chart = excelWorksheet.Drawings.AddChart("chart", eChartType.Line);
            chart.SetPosition(5, 150);
            chart.Legend.Add();
            chart.Title.Text = title;
            chart.Title.Font.Bold = false;
            chart.ShowHiddenData = true;
            chart.SetSize(1200, 600);

            chart.XAxis.Title.Text = titleX;
            chart.XAxis.Title.Font.Bold = false;
            chart.XAxis.Title.Font.Size = 10;
            chart.YAxis.Title.Text = titleY;
            chart.YAxis.Title.Font.Bold = false;
            chart.YAxis.Title.Font.Size = 10;
            return chart;
        }

        /// <summary>
        /// Centers every cell both ways, keeps text on one line and shrinks it to fit. It also
        /// freezes the panes at row 2, so the header row stays visible while scrolling.
        /// </summary>
        private static void ExcelSheetStyle(ExcelWorksheet worksheet)
        {
            worksheet.Cells.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            worksheet.Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            worksheet.Cells.Style.WrapText = false;
            worksheet.Cells.Style.ShrinkToFit = true;
            worksheet.View.FreezePanes(2, 1);
        }

        /// <summary>
        /// DataView转DataTable
        /// </summary>
        /// <param name="dgv"></param>
        /// <returns></returns>
        public DataTable GetDgvToTable(DataGridView dgv)
        {
            var dt = new DataTable();
            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                DataColumn dc = new DataColumn(dgv.Columns[i].Name);
                dt.Columns.Add(dc);
            }
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                DataRow dr = dt.NewRow();
                for (int j = 0; j < dgv.Columns.Count; j++)
                {
                    dr[j] = Convert.ToString(dgv.Rows[i].Cells[j].Value);
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// 读取指定的Excel的单个单元格
        /// </summary>
        /// <param name="fileName">Excel文件路径</param>
        /// <param name="row">excel第1个sheet的行</param>
        /// <param name="column">excel第1个sheet的列</param>
        public string ReadExcel(string fileName, int row, int column)
        {
            // The package is disposed when the using block ends, after the cell value has already
            // been turned into text.
            using (var objPackage = new ExcelPackage(new FileInfo(fileName)))
            {
                //excel的第1个工作簿
                return GetString(objPackage.Workbook.Worksheets[1].Cells[row, column].Value);
            }
        }

        /// <summary>
        /// A null value makes ToString throw, and the catch turns that into an empty string; any
        /// other value gives its ToString text.
        /// </summary>
        private static string GetString(object obj)
        {
            try
            {
                return obj.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Row 1 of the used range supplies the column names, and every later row becomes one
        /// DataRow of strings. For a used range of A1:C4, the table gets three columns and three
        /// rows.
        /// </summary>
        public static DataTable WorksheetToTable(ExcelWorksheet worksheet)
        {
            var totalRow = worksheet.Dimension.End.Row;
            var totalColumn = worksheet.Dimension.End.Column;
            var result = new DataTable(worksheet.Name);
            DataRow row = null;
            for (int i = 1; i <= totalRow; i++)
            {
                if (i > 1)
                {
                    // The row is added before its cells are set, so row always refers to the
                    // current sheet row once i > 1.
                    row = result.Rows.Add();
                }
                for (int j = 1; j <= totalColumn; j++)
                {
                    if (i == 1)
                    {
                        result.Columns.Add(GetString(worksheet.Cells[i, j].Value));
                    }
                    else
                    {
                        // Sheet columns start at 1 and DataRow indexes at 0, hence j - 1.
                        row[j - 1] = GetString(worksheet.Cells[i, j].Value);
                    }
                }
            }
            return result;
        }
    }
}
