/*
 * Application class holding the name and version shown in the main window title.
 */
using System.Windows;

namespace KeywordResearchNinja
{
    public partial class App : Application
    {
        public const string AppName = "Keyword Ninja";
        public const string AppVersion = "1.0.1";        
    }
}
