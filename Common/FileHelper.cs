/*
 * Shows a save-file dialog and returns the chosen path, or an empty string when the dialog is not
 * confirmed with OK.
 */
using System.Windows.Forms;

namespace Common
{
    public static class FileHelper
    {
        public static string SaveFilePathName(string fileName = null, string filter = "Excel|*.xlsx", string title = null)
        {
            string str = "";
            var saveFileDialog = new SaveFileDialog();
            // Each option is applied only when it is non-empty, so passing null or "" as the
            // filter leaves the dialog without a filter.
            if (!string.IsNullOrEmpty(fileName))
            {
                saveFileDialog.FileName = fileName;
            }
            if (!string.IsNullOrEmpty(filter))
            {
                saveFileDialog.Filter = filter;
            }
            if (!string.IsNullOrEmpty(title))
            {
                saveFileDialog.Title = title;
            }
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                str = saveFileDialog.FileName;
            }

            return str;
        }
    }
}
