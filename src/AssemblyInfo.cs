using System.Reflection;

namespace BranoVex
{
    /// <summary>
    /// The program's name, version, copyright, company and description, as its assembly
    /// attributes give them.
    /// </summary>
    public class AssemblyInfo
    {
        private readonly Assembly assembly = Assembly.GetExecutingAssembly();

        public string Title => assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
        public string AssemblyVersion => assembly.GetName().Version.ToString();
        public string Copyright => assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
        public string Company => assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
        public string Description => assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;
    }
}
