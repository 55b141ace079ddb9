// Stand-in for ODOTPWWrappers, the wrappers around the ProjectWise client API. ProjectWise is a
// whole document-management host that this machine cannot have, so this is a plain stand-in
// holding only the members the program calls. It answers as an empty datasource that accepts
// sign-in and takes no changes: reads find nothing (0 rows, 0 or -1 ids, "" strings, IntPtr.Zero,
// Guid.Empty), creates, deletes and changes fail, the folder dialog chooses nothing, and the last
// error says that no ProjectWise datasource is present.
using System;
using System.Text;

namespace ODOTPWWrappers
{
    public static class PWWrappers
    {
        private const string NoDatasource = "No ProjectWise datasource is present";

        private static uint lastSession;
        private static uint currentSession;
        private static string activeDatasourceName = "";

        public static class PWStrProperties
        {
            public const int pwDMSPROP_STR_DOC_NAME = 21;
        }

        public static class PWNumProperties
        {
            public const int pwDMSPROP_NUM_DOC_ID = 1;
            public const int pwDMSPROP_NUM_DOC_ATTACHED_FILE_COUNT = 19;
            public const int pwPROJPROP_NUM_ENVIRONMENT_ID = 5;
        }

        public struct AADMSPROJITEM
        {
            public string lptstrName;
            public int lStorageId;
            public int lTypeId;
            public int lEnvironmentId;
            public int lManagerId;
            public int lParentId;
            public int lProjectId;
            public string lptstrDesc;
            public int lWorkflowId;
            public int ulFlags;
        }

        [Flags]
        public enum ReferenceListFlags
        {
            REFERENCELIST_DIRECT = 1,
            REFERENCELIST_ALLNESTED = 2,
            REFERENCELIST_INFO = 4
        }

        public enum SetProperty
        {
            SET_NUMBER = 1,
            SETMASTER_F_NUMBER = 2,
            SETMASTER_D_NUMBER = 3
        }

        #region Sign-in and sessions

        public static bool aaApi_Initialize(int module)
        {
            return true;
        }

        /// <summary>
        /// Accepts any sign-in and opens a new session on the named datasource.
        /// </summary>
        public static bool aaApi_Login(int datasourceType, string datasource, string user, string password, string schema)
        {
            // Session ids are handed out as 1, 2, 3 in call order and are never reused, so 0
            // stands for no session. The user, password and schema are never checked, whereas
            // ProjectWise refuses a wrong password.
            lastSession++;
            currentSession = lastSession;
            activeDatasourceName = datasource ?? "";
            return true;
        }

        /// <summary>
        /// No dialog is shown: the sign-in is accepted on the datasource the caller put in
        /// datasource.
        /// </summary>
        public static bool aaApi_LoginDlg(int datasourceType, StringBuilder datasource, int datasourceLength, string user, string password, string schema)
        {
            return aaApi_Login(datasourceType, datasource.ToString(), user, password, schema);
        }

        public static IntPtr aaApi_GetActiveDatasource()
        {
            // Zero even after a sign-in, whereas ProjectWise hands back the handle of the active
            // datasource.
            return IntPtr.Zero;
        }

        public static string aaApi_GetActiveDatasourceName()
        {
            return activeDatasourceName;
        }

        public static bool aaApi_GetCurrentSession(ref uint session)
        {
            session = currentSession;
            return currentSession != 0;
        }

        /// <summary>
        /// Switches to a session opened by an earlier sign-in.
        /// </summary>
        public static bool aaApi_SetCurrentSession(uint session)
        {
            if (session == 0 || session > lastSession)
            {
                return false;
            }
            currentSession = session;
            return true;
        }

        public static bool aaApi_LogoutByHandle(IntPtr datasource)
        {
            // The handle is not read: any call ends the current session and clears the datasource
            // name, whereas ProjectWise logs out only the datasource that the handle names.
            // lastSession is kept, so an earlier session can still be made current again.
            currentSession = 0;
            activeDatasourceName = "";
            return true;
        }

        #endregion

        #region Errors and users

        public static string aaApi_GetLastErrorMessage()
        {
            return NoDatasource;
        }

        public static string aaApi_GetLastErrorDetail()
        {
            return NoDatasource;
        }

        public static int aaApi_GetCurrentUserId()
        {
            return 0;
        }

        public static int aaApi_SelectUser(int userId)
        {
            return 0;
        }

        public static string aaApi_GetUserStringProperty(int property, int index)
        {
            return "";
        }

        public static int aaApi_GetUserNumericSetting(int setting)
        {
            return 0;
        }

        /// <summary>
        /// The value is dropped, so aaApi_GetUserNumericSetting keeps answering 0 for every
        /// setting, whereas ProjectWise stores the user's setting.
        /// </summary>
        public static void aaApi_SetUserNumericSetting(int setting, int value)
        {
        }

        #endregion

        #region Data buffers

        public static IntPtr aaApi_SelectProjectDataBufferChilds2(int projectId, bool recursive)
        {
            return IntPtr.Zero;
        }

        public static IntPtr aaApi_PropValueDataBufferSelectByDoc(Guid documentGuid)
        {
            return IntPtr.Zero;
        }

        public static IntPtr aaApi_GUIDSelectNestedReferencesDataBuffer(ref Guid documentGuid, ReferenceListFlags flags, int depth)
        {
            return IntPtr.Zero;
        }

        public static int aaApi_DmsDataBufferGetCount(IntPtr buffer)
        {
            return 0;
        }

        public static int aaApi_DmsDataBufferGetNumericProperty(IntPtr buffer, int property, int index)
        {
            return 0;
        }

        public static string aaApi_DmsDataBufferGetStringProperty(IntPtr buffer, int property, int index)
        {
            return "";
        }

        public static void aaApi_DmsDataBufferFree(IntPtr buffer)
        {
        }

        #endregion

        #region Folders

        /// <summary>
        /// The folder-choice dialog: nothing can be chosen here, so it answers -1.
        /// </summary>
        public static int aaApi_SelectProjectDlg(IntPtr owner, string title, int startProjectId)
        {
            return -1;
        }

        public static bool aaApi_GetProjectNamePath2(int projectId, bool useDescription, char delimiter, StringBuilder path, int pathLength)
        {
            return false;
        }

        public static int aaApi_GetProjectIdByNamePath(string path)
        {
            return -1;
        }

        public static int aaApi_SelectProject(int projectId)
        {
            return 0;
        }

        public static int aaApi_SelectChildProjects(int projectId)
        {
            return 0;
        }

        public static int aaApi_GetProjectNumericProperty(int property, int index)
        {
            return 0;
        }

        public static string aaApi_GetProjectStringProperty(int property, int index)
        {
            return "";
        }

        public static int aaApi_SelectStoragesForProject(int projectId)
        {
            return 0;
        }

        public static int aaApi_GetStorageId(int index)
        {
            return 0;
        }

        public static bool aaApi_CreateProject2(ref AADMSPROJITEM project, int templateId)
        {
            return false;
        }

        public static bool aaApi_DeleteProject(int projectId, int flags, IntPtr callback, IntPtr callbackData, ref int errorProjectId)
        {
            return false;
        }

        #endregion

        #region Documents

        public static int aaApi_SelectDocumentsByProjectId(int projectId)
        {
            return 0;
        }

        public static int aaApi_SelectDocument(int projectId, int documentId)
        {
            return 0;
        }

        public static int aaApi_GetDocumentNumericProperty(int property, int index)
        {
            return 0;
        }

        public static string aaApi_GetDocumentStringProperty(int property, int index)
        {
            return "";
        }

        public static Guid aaApi_GetDocumentGuidProperty(int property, int index)
        {
            return Guid.Empty;
        }

        public static bool aaApi_GetDocumentNamePath2(int projectId, int documentId, bool useDescription, char delimiter, StringBuilder path, int pathLength)
        {
            return false;
        }

        public static bool aaApi_CopyOutDocument(int projectId, int documentId, string workingDirectory, StringBuilder outFile, int outFileLength)
        {
            return false;
        }

        public static bool aaApi_GetDocumentFileName(int projectId, int documentId, StringBuilder fileName, int fileNameLength)
        {
            return false;
        }

        public static bool aaApi_NewDocumentVersion(PWConstants.NewVersionCreationFlags flags, int projectId, int documentId, string version, string comment, ref int newDocumentId)
        {
            return false;
        }

        public static bool aaApi_ChangeDocumentFile(int projectId, int documentId, string sourceFile)
        {
            return false;
        }

        public static bool aaApi_CreateDocument(ref int documentId, int projectId, int storageId, int fileType, int itemType, int applicationId, int departmentId,
            int workspaceId, string sourceFile, string fileName, string name, string description, string version, bool checkOut, int flags,
            StringBuilder workingFile, int workingFileLength, ref int attributeId)
        {
            return false;
        }

        public static bool aaApi_DeleteDocument(uint flags, int projectId, int documentId)
        {
            return false;
        }

        public static int aaApi_GetFExtensionApplication(StringBuilder extension)
        {
            return 0;
        }

        public static int aaApi_SelectApplication(int applicationId)
        {
            return 0;
        }

        public static string aaApi_GetApplicationStringProperty(int property, int index)
        {
            return "";
        }

        #endregion

        #region References and sets

        public static void aaApi_DeleteReferenceInformation2(int elementId, ref Guid masterGuid, int modelId)
        {
        }

        public static void aaApi_CreateReferenceInformation2(ulong elementId, ref Guid masterGuid, int masterModelId, ref Guid referenceGuid, int referenceModelId,
            int referenceType, int nestDepth, int flags)
        {
        }

        public static int aaApi_SelectSetReferences(int projectId, int documentId)
        {
            return 0;
        }

        public static int aaApi_GetSetNumericProperty(SetProperty property, int index)
        {
            return 0;
        }

        public static void aaApi_DeleteSet(int projectId, int documentId, int setId)
        {
        }

        public static bool aaApi_CreateSet(int projectId, ref int setId, ref int memberId, int setType, int flags, string name, string description,
            int parentProjectId, int parentDocumentId, int childProjectId, int childDocumentId, int relationType, string relationName, string relationDescription,
            ref int setProjectId)
        {
            return false;
        }

        public static void aaApi_AddSetMember(int setId, int setType, int parentProjectId, int parentDocumentId, int childProjectId, int childDocumentId,
            int relationType, string relationName, ref int memberId)
        {
        }

        #endregion
    }
}
