// Small working replacement for the program's Excel connector library (excelConnector), which is
// not to be had. Both members talk to the running Excel application through COM late binding;
// where no Excel runs (or there is no COM, as under Mono) they answer null and false.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace excelConnector
{
    public static class excelConnectorMethods
    {
        /// <summary>
        /// The running Excel application, or null when none runs.
        /// </summary>
        public static object getActiveExcelAppObject()
        {
            try
            {
                return Marshal.GetActiveObject("Excel.Application");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// True when the running Excel application has a workbook open whose file name is that of
        /// fileName (compared without regard to case).
        /// </summary>
        public static bool isExcelOpenbyName(string fileName)
        {
            dynamic xlApp = getActiveExcelAppObject();
            if (xlApp == null)
            {
                return false;
            }
            try
            {
                foreach (dynamic workbook in xlApp.Workbooks)
                {
                    if (string.Equals((string)workbook.Name, Path.GetFileName(fileName), StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                Marshal.ReleaseComObject(xlApp);
            }
        }
    }
}
