using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using Microsoft.WindowsCE.Forms;

namespace wolfpuff
{
    public partial class LevelSelectForm : Form
    {
        /// <summary>
        /// The open/save flag
        /// </summary>
        public bool IsOpenFile;
        /// <summary>
        /// The curent directory
        /// </summary>
        private DirectoryInfo currentDir_ = new DirectoryInfo(Path.Combine(TDCore.ApplicationBase.Path, "Level"));
        /// <summary>
        /// The up one level
        /// </summary>
        public readonly string UpOneLevel = "..";
        /// <summary>
        /// The level filter
        /// </summary>
        public readonly string filter = "*.lvl";

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSelectForm"/> class.
        /// </summary>
        public LevelSelectForm()
            : base()
        {
            // Designer-built controls. The list box is filled in OnVisibleChanged, not here.
            InitializeComponent();
        }

        /// <summary>
        /// Updates the file display.
        /// </summary>
        private void UpdateFileDisplay()
        {
            listBox1.Items.Clear();

            // A ".." entry is added only when a parent exists. Selecting it moves up one
            // directory, so browsing can go above the Level folder.
            if (currentDir_.Parent != null)
                listBox1.Items.Add(UpOneLevel);

           

            // Add directories first
            List<string> curDirs = new List<string>();
            // Directories come before files, and each group is sorted by full path on its own. The
            // two kinds are never interleaved.
            foreach (string curDir in Directory.GetDirectories(currentDir_.FullName))
            {
                curDirs.Add(curDir);
            }
            
            curDirs.Sort();
            foreach (string curDir in curDirs)
            {
                listBox1.Items.Add(new DirDisplay(curDir));
            }
            
            // Add files last.
            {
                List<string> curFiles = new List<string>();
                // Lists only files matching filter. Other files in the directory are never shown
                // or deleted from this form.
                foreach (string curFile in Directory.GetFiles(currentDir_.FullName, filter))
                {
                    curFiles.Add(curFile);
                }

                curFiles.Sort();
                foreach (string curFile in curFiles)
                {
                    listBox1.Items.Add(new FileDisplay(curFile));
                }
            }
        }

        /// <summary>
        /// This event is raised when the form is shown or hidden.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
                return;
            
            // Refreshes on every showing, so files changed while the form was hidden show up,
            // and the mode can differ each time.
            UpdateFileDisplay();

            if (IsOpenFile)
            {
                this.textBox1.Text = "Open File";
                this.textBox1.Enabled = false;
                this.actionMenuItem1.Text = "Open";                
            }
            else
            {
                this.textBox1.Text = "";
                this.textBox1.Enabled = true;
                this.actionMenuItem1.Text = "Save";                
            }
        }

        /// <summary>
        /// Handles the Click event of the actionMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void actionMenu_Click(object sender, EventArgs e)
        {
            if(IsOpenFile)
            {
                if (listBox1.SelectedItem != null && listBox1.SelectedItem is FileDisplay)
                {
                    FileDisplay fileDisplay = listBox1.SelectedItem as FileDisplay;
                    LevelEditorScreen.Instance.LoadLevel(fileDisplay.Info.FullName);
                }
            }
            else
            {
                string filename = this.textBox1.Text;
                // In save mode an empty name falls back to the selected file. That overwrites it,
                // and only after the user confirms. Defaulting the prompt to No makes the safe
                // choice the default.
                if (filename == "" && listBox1.SelectedItem != null && listBox1.SelectedItem is FileDisplay)
                {
                    FileDisplay fileDisplay = listBox1.SelectedItem as FileDisplay;
                    filename = fileDisplay.Info.Name;

                    if (MessageBox.Show("Are you sure you want to override?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        return;
                    }
                }

                if (filename != "")
                {
                    // ChangeExtension forces ".lvl", so "a.txt" becomes "a.lvl" and "a" becomes
                    // "a.lvl". The file is saved into the directory being browsed.
                    filename = System.IO.Path.Combine(currentDir_.FullName, System.IO.Path.ChangeExtension(filename, "lvl"));
                    wolfpuff.LevelEditorScreen.Instance.SaveLevel(filename, true);
                }
                else
                {
                    MessageBox.Show("Empty Filename!");
                }
            }
            // Reached after open, save, or an empty-name message, so the form closes on every path
            // except a declined overwrite.
            ReturnToGame();
        }

        /// <summary>
        /// Returns to the game.
        /// </summary>
        public void ReturnToGame()
        {
            // Hides the on-screen keyboard before hiding the form, so it does not stay over the
            // game.
            this.inputPanel1.Enabled = false;
            this.Hide();
        }

        /// <summary>
        /// Handles the Click event of the menuItem1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem != null && listBox1.SelectedItem is FileDisplay)
            {
                FileDisplay fileDisplay = listBox1.SelectedItem as FileDisplay;
                string filename = fileDisplay.Info.FullName;
                // The full path is shown in the prompt, and No is the default button.
                if (MessageBox.Show("Are you sure you want to delete \"" + filename + "\"?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    System.IO.File.Delete(filename);
                    UpdateFileDisplay();
                }
            }
            
        }

        /// <summary>
        /// Handles the Click event of the menuItem3 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void menuItem3_Click(object sender, EventArgs e)
        {
            ReturnToGame();
        }

        /// <summary>
        /// Handles the GotFocus event of the textBox1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void textBox1_GotFocus(object sender, EventArgs e)
        {
            inputPanel1.Enabled = true;            
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the listBox1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
            {
                return;
            }

            // Compared by text, so a directory whose name is ".." would also be treated as "go
            // up".
            if (listBox1.SelectedItem.ToString() == UpOneLevel)
            {
                currentDir_ = currentDir_.Parent;
                UpdateFileDisplay();
            }
            else if(listBox1.SelectedItem is DirDisplay)
            {
                currentDir_ = (listBox1.SelectedItem as DirDisplay).Info;
                UpdateFileDisplay();
            }
            else if (listBox1.SelectedItem is FileDisplay)
            {
                FileDisplay fileDisplay = listBox1.SelectedItem as FileDisplay;
                // The preview image sits next to the level with a .png extension. When it is
                // missing, the previous image stays on display.
                string filename = Path.ChangeExtension(fileDisplay.Info.FullName, "png");
                if (File.Exists(filename))
                {
                    if (pictureBox1.Image != null)
                    {
                        // Disposes the old bitmap before replacing it, releasing its native handle
                        // and file lock at once.
                        pictureBox1.Image.Dispose();
                    }
                    pictureBox1.Image = new System.Drawing.Bitmap(filename);
                }
            }
        }
    }

    /// <summary>
    /// A displayable directory.
    /// </summary>
    public class DirDisplay
    {
        public DirectoryInfo Info;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirDisplay"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        public DirDisplay(string path)
        {
            Info = new DirectoryInfo(path);
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Shows only the name in the list. The full path is kept in Info.
            return Info.Name;
        }
    }

    /// <summary>
    /// A displayable file.
    /// </summary>
    public class FileDisplay
    {
        public System.IO.FileInfo Info;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDisplay"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        public FileDisplay(string path)
        {
            Info = new FileInfo(path);
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            return Info.Name;
        }
    }
}
