/*
 * Shows a message in a modal error box with one OK button.
 */
using System.Windows.Forms;

namespace TDCore
{
	public static class Helper
	{
		public static void ShowErrorDialog(string message)
		{
			MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
