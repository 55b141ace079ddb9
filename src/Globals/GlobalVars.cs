/*
 * Holds process-wide static state that any code can read or change. It covers the PW data source
 * login and session, a separate SOLRIMEX admin session, and late-bound Excel objects. It also
 * keeps fixed domain and share paths, and a GUID tied to the default credential files.
 */
using System;

namespace BranoVex.Globals
{
    public class GlobalVars
    {
        #region global connect vars
        //Powerplant connection
        public static Boolean isPWInitialized = false;

        public static Boolean isPWLogedIn = false;
        /// <summary>
        /// IntPtr.Zero marks that no data source handle is held yet.
        /// </summary>
        public static IntPtr PWDSHandle = IntPtr.Zero;
        public static string PWDSName = "";
        public static string PWDSDisplayName = "";
        public static Boolean gotSession = false;
        /// <summary>
        /// Starts at 0 as the unset value, alongside gotSession being false.
        /// </summary>
        public static UInt32 SessionPointer = 0;

        public static Boolean isSOLRIMEXAdminPWLogedIn = false;
        public static Boolean gotSOLRIMEXAdminSession = false;
        /// <summary>
        /// Admin session state is kept apart from the regular session above, so both can be tracked
        /// at once.
        /// </summary>
        public static UInt32 SOLRIMEXAdminSessionPointer = 0;


        public static String PWDataSourceName = "";
        public static String PWUserName = "";
        public static String PWPassword = "";

        public static string SOLRIMEXDefaultPWDataSourceName = "pwserver.example:pw-datasource-02";

        public static String SOLRIMEXAdminPWUserName = "";
        public static String SOLRIMEXAdminPWPassword = "";

        //Excel connection
        public static bool isExcelInstalled = false;
        /// <summary>
        /// Typed dynamic so calls on the Excel COM objects bind at run time, with no compile-time
        /// interop types.
        /// </summary>
        public static dynamic xlWorkBook;
        public static dynamic xlApp;
        /// <summary>
        /// COM ProgID used to identify the Excel application.
        /// </summary>
        public static string ExcelprogID = "Excel.Application";
        public static bool hiddenxlApp = false;
        public static bool hiddenxlWorkBook = false;

        #endregion
        public static string NorleLorDomainName = "CORP.EXAMPLE";
        /// <summary>
        /// This field and the two flags below have no initializer, so they start at the enum's zero
        /// value and false until assigned.
        /// </summary>
        public static UserTypes UserType;
        public static bool isNORVERIOInteral;
        public static bool isNORVERIOAdmin;
        /// <summary>
        /// This path ends with a backslash, so a file name can be appended directly.
        /// </summary>
        public static string NorleLorAdminsLocation = @"\\fileserver.example\share\Support\AppAdmins\";

        public static string NorleLorDefaultCredentialLocation = @"\\fileserver.example\share\WorkSpaces\Local\DefaultNorleLorPWCredentials.txt";
        public static string NorleLorDefaultCredentialScriptLocation = @"\\fileserver.example\share\WorkSpaces\Local\DefaultNorleLorScriptCredentials.txt";
        public static string NorleLorDefaultCredentialIMSLocation = @"\\fileserver.example\share\WorkSpaces\Local\DefaultNorleLorIMSCredentials.txt";
        /// <summary>
        /// A relative folder path, unlike the absolute UNC paths above. NorleLorCredentialFileName
        /// matches the file name at the end of NorleLorDefaultCredentialLocation.
        /// </summary>
        public static string NorleLorPWCredentialsLocation = @"04 Admin Configuration\Authorization";
        public static string NorleLorCredentialFileName = "DefaultNorleLorPWCredentials.txt";
        /// <summary>
        /// Parsed once when GlobalVars is first initialized.
        /// </summary>
        public static Guid NorleLorPWDefaultCredentialGUID = new Guid("8f768e61-4904-4cef-b5c2-4871e9f3e0a9");
    }
}
