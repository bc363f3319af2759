// Stand-in for the Standalone File Browser plug-in (native open/save dialogs). Own code written from the
// project's callers. No dialog is shown: every panel returns no choice.
namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>Returns an empty array: no folder chosen.</summary>
        public static string[] OpenFolderPanel(string title, string directory, bool multiselect) => new string[0];
    }
}
