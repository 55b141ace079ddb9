// Part of the stand-in for ODOTPWWrappers (see PWWrappers.cs): the property ids and flags the
// program passes to the ProjectWise API. Ids the program's own literals give keep those values.
using System;

namespace ODOTPWWrappers
{
    public static class PWConstants
    {
        [Flags]
        public enum NewVersionCreationFlags
        {
            OriginalDocumentProperties = 1,
            NewFile = 2
        }
    }

    public enum aaIntegerPropertyType
    {
        aaStringProperty_UserName = 2
    }

    public enum DocumentNumericProperties
    {
        DOCUMENTNUMBER = 1,
        APPID = 6,
        DELETED = 18
    }

    public enum DocumentStringProperties
    {
        FILEEXT = 9,
        FILENAME = 21
    }

    public enum ApplicationStringProperties
    {
        NAME = 2
    }

    public enum ProjectNumericProperties
    {
        PROJECTID = 1
    }

    public enum ProjectStringProperties
    {
        PROJECTNAME = 12
    }

    public enum PWDocumentPropertyNames
    {
        DocumentID = 1,
        isSender = 17,
        MasterFileName = 20,
        DocumentFileName = 21
    }

    public class VarSet
    {
        public enum DocumentStringPropertyType
        {
            DocumentProp_DocumentName = 21
        }

        public enum DocumentNumericPropertyType
        {
            DocumentProp_isDeleted = 18
        }
    }
}
