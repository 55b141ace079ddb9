/*
 * Reads an identifier from cell A1 of the open workbook's MiscData sheet and sets
 * zipIndexOHDOTPIDVar from it, or from OHDOTPIDVar when the cell is blank. Set OHDOTPIDVar before
 * calling readExistingIndexMiscData.
 */
using BranoVex.Globals;
using System;
using System.ComponentModel;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        public string OHDOTPIDVar { get; set; }

        public string zipIndexOHDOTPIDVar { get; set; }

        /// <summary>
        /// True only when the value came from the workbook cell.
        /// </summary>
        public bool gotzipIndexPIDVar { get; set; }

        public void readExistingIndexMiscData()
        {
            // Reset first so a skipped or failed read leaves it false.
            gotzipIndexPIDVar = false;

            try
            {
                // With no workbook open, or on any exception, zipIndexOHDOTPIDVar keeps its
                // previous value.
                if (GlobalVars.xlWorkBook != null)
                {
                    dynamic ws = GlobalVars.xlWorkBook.Sheets["MiscData"];

                    string indexPIDVar = ws.Range("A1").Value();

                    if (string.IsNullOrEmpty(indexPIDVar))
                    {
                        // A null or empty cell falls back to OHDOTPIDVar.
                        zipIndexOHDOTPIDVar = OHDOTPIDVar;
                    }
                    else
                    {
                        gotzipIndexPIDVar = true;
                        zipIndexOHDOTPIDVar = indexPIDVar;
                    }


                    if (ws != null)
                    {
                        // Releases the COM reference to the sheet.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(ws);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
