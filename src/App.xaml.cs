/*
 * Reads startup switches from the raw process command line into shared globals, classifies the
 * user, then opens the main window view. ParseArguments splits the line on spaces outside double
 * quotes, and GetCommandlineArgs drops the first token and strips the quote marks. OnStartup
 * copies the data-source, user-name and password switch values into Globals.GlobalVars. It then
 * sets the user type from the computer's domain and a per-user file. That step can clear the three
 * switch values, so it has to run after they are read.
 */
using System;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Windows;

namespace BranoVex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// A quote flag flips at each double quote, and spaces outside quotes become newlines
        /// before the split. For example, app.exe "a b" c gives app.exe, "a b" and c, with the
        /// quotes still in place. Runs of spaces give empty entries.
        /// </summary>
        public static string[] ParseArguments(string commandLine)
        {
            //Parser for parsing the command line
            char[] parmChars = new char[2];
            try
            {
                parmChars = commandLine.ToCharArray();
                bool inQuote = false;
                for (int index = 0; index < parmChars.Length; index++)
                {
                    if (parmChars[index] == '"')
                        inQuote = !inQuote;
                    if (!inQuote && parmChars[index] == ' ')
                        parmChars[index] = '\n';
                }
                return (new string(parmChars)).Split('\n');
            }
            catch
            {
                // If commandLine is null, ToCharArray throws, and this splits the initial
                // two-character array instead.
                return (new string(parmChars)).Split('\n');
            }
        }

        public static string[] GetCommandlineArgs()
        {
            //Command Line Parser
            String[] commandLineArgs = new string[2];
            try
            {
                string[] tempCommandLineArgs = ParseArguments(Environment.CommandLine); 
                // The first token is skipped. Split returns at least one element, so the length
                // here is never negative.
                commandLineArgs = new string[tempCommandLineArgs.Length - 1];
                Array.Copy(tempCommandLineArgs, 1, commandLineArgs, 0, commandLineArgs.Length);

                for (int i = 0; i < commandLineArgs.Length; i++)
                {
                    // Quotes are removed only after splitting, so a quoted argument keeps its
                    // inner spaces.
                    commandLineArgs[i] = commandLineArgs[i].Replace("\"", "");
                }
                return commandLineArgs;
            }
            catch
            {
                return commandLineArgs;
            }
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string[] args = GetCommandlineArgs();
            string temp = "";
            for (int i = 1; i < args.Length; i++)
            {
                temp = temp + " " + args[i];
            }
            if (args.Length>1)
            {
                temp=temp.Substring(1);
            }
            foreach (string arg in args)
            {
                // The upper-cased Contains test makes the switch name case-insensitive. The value
                // is cut from the original argument, so its case is kept, and /pwusername=Bob
                // gives Bob. A switch with an empty value leaves the global unchanged.
                if (arg.ToUpper().Contains("/PWDATASOURCENAME="))
                {
                    if (arg.Length> "/PWDATASOURCENAME=".Length)
                    {
                        Globals.GlobalVars.PWDataSourceName = arg.Substring("/PWDATASOURCENAME=".Length);
                    }                
                }
                if (arg.ToUpper().Contains("/PWUSERNAME="))
                {
                    if (arg.Length > "/PWUSERNAME=".Length)
                    {
                        Globals.GlobalVars.PWUserName = arg.Substring("/PWUSERNAME=".Length);
                    }
                }
                if (arg.ToUpper().Contains("/PWPASSWORD="))
                {
                    if (arg.Length > "/PWPASSWORD=".Length)
                    {
                        Globals.GlobalVars.PWPassword = arg.Substring("/PWPASSWORD=".Length);
                    }
                }
            }
            
            try
            {
                // GetComputerDomain throws when the machine is not in a domain, and the outer
                // catch then marks the user as external.
                Domain currDomain = Domain.GetComputerDomain();
                string domainName = currDomain.Name.ToUpper();
                currDomain.Dispose();
                if (domainName == Globals.GlobalVars.NorleLorDomainName.ToUpper())
                {
                    Globals.GlobalVars.isNORVERIOInteral = true;
                    try
                    {
                        string un = System.Environment.UserName.ToLower();                        
                        // The path is plain concatenation of the admin location, the lower-cased
                        // user name and .txt. The location string must therefore end with a
                        // separator to name a file inside that folder.
                        if (File.Exists(Globals.GlobalVars.NorleLorAdminsLocation+ un + ".txt"))
                        {
                            Globals.GlobalVars.isNORVERIOAdmin = true;
                            Globals.GlobalVars.UserType = Globals.UserTypes.IxletecDOTInternalAdmin;
                        }
                        else
                        {
                            Globals.GlobalVars.isNORVERIOAdmin = false;
                            Globals.GlobalVars.UserType = Globals.UserTypes.IxletecDOTInternal;
                            // Non-admin internal users lose any data source, user name and
                            // password given on the command line.
                            Globals.GlobalVars.PWDataSourceName = "";
                            Globals.GlobalVars.PWUserName = "";
                            Globals.GlobalVars.PWPassword = "";
                        }
                    }
                    catch { 
                        // If the file check throws, the user counts as non-admin internal, but the
                        // command-line values are kept.
                        Globals.GlobalVars.isNORVERIOAdmin = false;
                        Globals.GlobalVars.UserType = Globals.UserTypes.IxletecDOTInternal;
                    }
                }
                else
                {
                    Globals.GlobalVars.isNORVERIOInteral = false;
                    Globals.GlobalVars.UserType = Globals.UserTypes.ExternaltoNorleLor;
                }
            }
            catch (Exception)
            {
                Globals.GlobalVars.isNORVERIOInteral = false;
                Globals.GlobalVars.UserType = Globals.UserTypes.ExternaltoNorleLor;
            }
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            // The view loads from this URI after startup returns, so it sees the globals set
            // above.
            StartupUri = new Uri("Views/MainWindowView.xaml", UriKind.Relative);
        }
    }
}
