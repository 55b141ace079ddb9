/*
 * Opens a workbook at a local path in Excel through COM, either shown in a visible Excel window or
 * hidden in the background, and reports the outcome through the view model's log and result
 * fields. It first drops the workbook and application references held in GlobalVars, aborts if a
 * workbook with the same name is already open, then reuses a running Excel instance or starts a
 * new one. The GlobalVars hidden flags record whether the application and the workbook ended up
 * hidden. On any failure it closes and releases the workbook, and quits Excel only if this call
 * started it.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using BranoVex.Models;
using PropertyChanged;
using BranoVex.Globals;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        public void openExcelFile(string LocalPath, bool visible)
        {
            // Set only when this call starts Excel itself, so the error path quits only an
            // instance it created and leaves an already running Excel alone.
            bool hiddenxlAppWasNotRunning = false;
            try
            {
                try
                {
                    // Failures here are swallowed so that a stale reference cannot stop the new
                    // open.
                    if (GlobalVars.xlWorkBook != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(GlobalVars.xlWorkBook);
                }
                catch { }
                GlobalVars.xlWorkBook = null;
                try
                {
                    if (GlobalVars.xlApp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(GlobalVars.xlApp);
                }
                catch { }
                GlobalVars.xlApp = null;
                string fileName = "";
                // When the third character is a colon, everything after the first three characters
                // is the name. Otherwise the name is the text after the second backslash found
                // from index 2. For example, "\\srv\share\dir\a.xlsx" finds backslashes at 5 and
                // 11 and yields "dir\a.xlsx".
                if (LocalPath.Substring(2, 1) == ":")
                {
                    fileName = LocalPath.Substring(3, LocalPath.Length - 3);
                }
                else
                {
                    int nB2Slash = LocalPath.IndexOf("\\", 2);
                    int nB3Slash = LocalPath.IndexOf("\\", nB2Slash + 1);
                    fileName = LocalPath.Substring(nB3Slash + 1, LocalPath.Length - nB3Slash - 1);
                }
                // A match aborts with a red result and an error log entry before any Excel
                // instance is touched.
                bool openWBbyName = excelConnector.excelConnectorMethods.isExcelOpenbyName(fileName);
                if (openWBbyName)
                {
                    resultText = "An excel file with the same name is already opened, Please close out of " + System.IO.Path.GetFileName(fileName) + ", Process Aborted!";
                    resultBrushColor = Brushes.Red;
                    log.Add(new Logger()
                    {
                        Type = LogTypes.Error,
                        message = "An excel file with the same name is already opened, Please close out of " + fileName + ", Process Aborted!",
                        BrushColor = Brushes.Red
                    });
                    return;
                }
                // The running Excel is preferred. A new instance from the ProgID starts hidden and
                // gets a two-second pause before use.
                GlobalVars.xlApp = excelConnector.excelConnectorMethods.getActiveExcelAppObject();
                if (GlobalVars.xlApp == null)
                {
                    GlobalVars.xlApp = Activator.CreateInstance(Type.GetTypeFromProgID(GlobalVars.ExcelprogID));
                    System.Threading.Thread.Sleep(2000);
                    hiddenxlAppWasNotRunning = true;
                    GlobalVars.hiddenxlApp = true;
                }
                else
                {
                    GlobalVars.hiddenxlApp = false;
                }
                GlobalVars.xlWorkBook = GlobalVars.xlApp.Workbooks.Open(LocalPath);
                // The workbook counts as hidden until the visible branch clears this flag.
                GlobalVars.hiddenxlWorkBook = true;
                if (visible == true)
                {
                    GlobalVars.xlApp.Visible = true;
                    GlobalVars.hiddenxlApp = false;
                    GlobalVars.hiddenxlWorkBook = false;
                    log.Add(new Logger()
                    {
                        Type = LogTypes.Message,
                        message = "Opened index file within zip!",
                        BrushColor = Brushes.White
                    });
                }
                else
                {
                    // Only the workbook's first window is hidden, so a shared Excel instance stays
                    // on screen.
                    GlobalVars.xlWorkBook.Windows(1).Visible = false;
                    log.Add(new Logger()
                    {
                        Type = LogTypes.Message,
                        message = "Opened index file within zip in background!",
                        BrushColor = Brushes.White
                    });
                }
            }
            catch (Exception exc)
            {
                resultText = "Unforseen error accured when opening index file within zip!" + exc.Message.ToString();
                resultBrushColor = Brushes.Red;
                log.Add(new Logger()
                {
                    Type = LogTypes.Error,
                    message = resultText,
                    BrushColor = Brushes.Red
                });
                try
                {
                    // The workbook may be null or only half opened here, so any exception from
                    // Close is swallowed.
                    GlobalVars.xlWorkBook.Close();
                }
                catch (Exception) { }
                try
                {
                    if (GlobalVars.xlWorkBook != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(GlobalVars.xlWorkBook);
                }
                catch { }
                GlobalVars.xlWorkBook = null;
                // Quit and release Excel only when this call created the instance.
                if (hiddenxlAppWasNotRunning)
                {
                    try
                    {
                        GlobalVars.xlApp.Quit();
                    }
                    catch (Exception) { }
                    try
                    {
                        if (GlobalVars.xlApp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(GlobalVars.xlApp);
                    }
                    catch { }
                    GlobalVars.xlApp = null;
                }
            }
        }
    }
}
