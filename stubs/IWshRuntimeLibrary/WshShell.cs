// Stand-in for Windows Script Host (IWshRuntimeLibrary), which only Windows has: the shortcut members that
// HR Actualizaciones calls. Save writes the shortcut file, as text, with its target and working folder.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string WorkingDirectory { get; set; }

        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string fullName;

            public WshShortcut(string fullName)
            {
                this.fullName = fullName;
            }

            public string TargetPath { get; set; }

            public string WorkingDirectory { get; set; }

            public void Save()
            {
                File.WriteAllText(fullName, "[Shortcut]\r\nTargetPath=" + TargetPath + "\r\nWorkingDirectory=" + WorkingDirectory + "\r\n");
            }
        }
    }
}
