namespace BranoVex.Models
{
    /// <summary>
    /// Misc comes first, so it is the default an unparsed index Type falls back to.
    /// </summary>
    public enum FileTypes
    {
        Misc,
        Basemap,
        Basemap_FieldBook,
        Sheet,
        XML,
        AlignmentXML,
        SurfaceXML,
        SurvData,
        EngData
    }
}
