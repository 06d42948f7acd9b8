/*
 * Converts between Excel workbooks and DataTables with NPOI. ExcelToDataTable reads only the first
 * sheet of a .xlsx or .xls file and builds its columns from the cell span of the first row. It
 * then copies each later row cell by cell with types kept, returning null on any failure.
 * ExportExcelFile goes the other way, writing every value as text into a new .xls workbook and
 * rethrowing errors to the caller. The two methods keep no state between calls.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Raltador.SOA.Bridge;
using System;
using System.Data;
using System.IO;

namespace Raltador.Classroom.DAL.Util
{
    public class ExcelUtil
    {
        /// <summary>
        /// 将excel表, datable
        /// </summary>
        /// <param name="filePath">excel物理路径</param>
        /// <param name="isColumnName">是否读取表头列</param>
        /// <returns></returns>
        public static System.Data.DataTable ExcelToDataTable(string filePath,bool isColumnName)
        {
            // dataTable stays null unless a workbook opens, so an unmatched extension returns null
            // just as a failure does.
            System.Data.DataTable dataTable = null;
            FileStream fs = null;
            System.Data.DataColumn column = null;
            System.Data.DataRow dataRow = null;
            IWorkbook workbook = null;
            ISheet sheet = null;
            IRow row = null;
            ICell cell = null;
            int startRow = 0;
            try
            {
                // .xlsx is tested before .xls because .xls is a prefix of it. The match is
                // case-sensitive, so FILE.XLSX matches neither and the method returns null.
                using (fs = File.OpenRead(filePath))
                {
                    //2007版本
                    if (filePath.IndexOf(".xlsx") > 0)
                        workbook = new XSSFWorkbook(fs);
                    //2003版本
                    else if(filePath.IndexOf(".xls") > 0)
                        workbook = new HSSFWorkbook(fs);

                    if(workbook!=null)
                    {
                        sheet = workbook.GetSheetAt(0);//读取第一个sheet，当然也可以循环读取每个sheet
                        dataTable = new System.Data.DataTable();
                        if (sheet != null)
                        {                            
                            // LastRowNum is the index of the last row, so rows 0 to 5 give 5, and
                            // the loop below reads up to and including that index. A sheet with
                            // only one row also gives 0, which yields a table with no columns and
                            // no rows.
                            int rowCount = sheet.LastRowNum;//总行数
                            if(rowCount>0)
                            {
                                IRow firstRow = sheet.GetRow(0);//第一行
                                // LastCellNum is one past the last cell index. With cells in
                                // columns B to D, FirstCellNum is 1 and LastCellNum is 4, giving
                                // three columns for j = 1, 2, 3.
                                int cellCount = firstRow.LastCellNum;//总列数
                                //构建datatable的列
                                if (isColumnName)
                                {
                                    startRow = 1;//如果第一行是columnName，那么从第二行读取
                                    int firstCellNum = firstRow.FirstCellNum;
                                    for(int j= firstCellNum;j < cellCount;++j)
                                    {
                                        // A missing header cell gives a null name, which DataTable
                                        // replaces with a generated one. Two equal header texts
                                        // make Columns.Add throw, and the method then returns
                                        // null.
                                        cell = firstRow.GetCell(j);
                                        //空表头也占一列（自动命名），列序与表格列对应
                                        column = new System.Data.DataColumn(cell == null ? null : cell.StringCellValue);
                                        dataTable.Columns.Add(column);
                                    }
                                }                                
                                else
                                {
                                    //excel第一行不作为columnName，DataTable的列名用 column+列数 生成
                                    int firstCellNum = firstRow.FirstCellNum;
                                    for (int j = firstCellNum; j < cellCount; ++j)
                                    {
                                        // Names come from the sheet column index plus one, so the
                                        // B-to-D example gives column2, column3 and column4 rather
                                        // than starting at column1.
                                        column = new System.Data.DataColumn("column" + (j + 1));
                                        dataTable.Columns.Add(column);
                                    }
                                }

                                //填充行，DataTable的列从第一行的首列算起
                                int offset = firstRow.FirstCellNum;
                                // Rows the sheet never created are skipped, so the table can hold
                                // fewer rows than the sheet spans, and table row numbers need not
                                // match sheet rows.
                                for (int i = startRow; i <= rowCount; ++i)
                                {
                                    row = sheet.GetRow(i);
                                    if (row == null)
                                        continue;

                                    dataRow = dataTable.NewRow();
                                    // Every row is read over the column span of the first row.
                                    // Cells to the left of or beyond that span are dropped, and
                                    // cell j lands in table column j - offset, e.g. column C with
                                    // offset 1 goes to index 1.
                                    for (int j = offset; j < cellCount; ++j)
                                    {
                                        cell = row.GetCell(j);
                                        if (cell == null)
                                        {
                                            dataRow[j - offset] = "";
                                        }
                                        else
                                        {
                                            //CellType(Unknown = -1,Numeric = 0,String = 1,Formula = 2,Blank = 3,Boolean = 4,Error = 5,)
                                            switch (cell.CellType)
                                            {
                                                case CellType.Blank:
                                                    dataRow[j - offset] = "";
                                                    break;
                                                case CellType.Numeric:
                                                    // Only these four format indices produce a DateTime;
                                                    // a number shown in any other date style comes
                                                    // through as a double.
                                                    short format = cell.CellStyle.DataFormat;
                                                    //对时间格式（2015.12.5、2015/12/5、2015-12-5等）的处理
                                                    if (format == 14 || format == 31 || format == 57 || format == 58)
                                                        dataRow[j - offset] = cell.DateCellValue;
                                                    else
                                                        dataRow[j - offset] = cell.NumericCellValue;
                                                    break;
                                                case CellType.String:
                                                    dataRow[j - offset] = cell.StringCellValue;
                                                    break;
                                                case CellType.Boolean:
                                                    dataRow[j - offset] = cell.BooleanCellValue;
                                                    break;
                                                // Only numeric, boolean and string cached results
                                                // are copied. A cached error or blank leaves the
                                                // column as DBNull, as do Error and Unknown cell
                                                // types, which have no case.
                                                case CellType.Formula:
                                                    //公式取其缓存的计算结果
                                                    if (cell.CachedFormulaResultType == CellType.Numeric)
                                                        dataRow[j - offset] = cell.NumericCellValue;
                                                    else if (cell.CachedFormulaResultType == CellType.Boolean)
                                                        dataRow[j - offset] = cell.BooleanCellValue;
                                                    else if (cell.CachedFormulaResultType == CellType.String)
                                                        dataRow[j - offset] = cell.StringCellValue;
                                                    break;
                                            }
                                        }
                                    }
                                    dataTable.Rows.Add(dataRow);
                                }
                            }
                        }
                    }                    
                }
                return dataTable;
            }
            catch (Exception ex)
            {
                Debuger.Print(ex.Message + "\r\n" + ex.StackTrace);
                if (fs != null)
                {
                    fs.Close();
                }
                // Null folds every failure, such as a missing file, a corrupt workbook or a
                // duplicate header, into one value; the details reach only Debuger.Print.
                return null;
            }
        }

        /// <summary>
        /// datatable导出excel文件
        /// </summary>
        /// <param name="dt"></param>
        public static void ExportExcelFile(System.Data.DataTable dt,string filePath)
        {
            IWorkbook workbook = null;
            FileStream fs = null;
            IRow row = null;
            ISheet sheet = null;
            ICell cell = null;
            try
            {
                // Nothing is written when dt is null or empty. No header row is produced, so sheet
                // row i holds table row i and the column names are lost.
                if (dt != null && dt.Rows.Count > 0)
                {
                    //创建excel工作簿环境
                    workbook = new HSSFWorkbook();
                    //创建excel表单sheet
                    sheet = workbook.CreateSheet("Sheet0");

                    // The .xls format holds at most 65,536 rows and 256 columns, so a larger table
                    // makes NPOI throw, and that exception is rethrown.
                    int rows = dt.Rows.Count;//行数
                    int columns = dt.Columns.Count;//列数

                    //创建excel行并赋值（）
                    for (int i = 0; i < rows; ++i)
                    {
                        row = sheet.CreateRow(i);
                        for (int j = 0; j < columns; ++j)
                        {                            
                            cell = row.CreateCell(j);
                            // Every value becomes its ToString text, so numbers and dates are
                            // stored as strings and DBNull as an empty string. The file is HSSF
                            // whatever extension filePath carries.
                            cell.SetCellValue(dt.Rows[i][j].ToString());
                        }
                    }

                    //将excel 的 workbook 写到file中
                    using (fs = File.Create(filePath))
                    {
                        // The workbook is written only after it is fully built, so a failure while
                        // filling it creates no file. File.Create overwrites any existing file at
                        // filePath.
                        workbook.Write(fs);
                    }
                }
            }
            catch (Exception)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                // throw; keeps the original stack trace for the caller, whereas ExcelToDataTable
                // swallows its errors.
                throw;
            }           
        }
    }
}
