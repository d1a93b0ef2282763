/*
 * A Windows CE dialog that edits settings of the level held in LevelEditorScreen.Instance.World.
 * The constructor copies breath, wind presence, minimum tries and story lines into the controls.
 * The value-change handlers write breath and minimum tries straight back to the wolf, and
 * unchecking the wind box zeroes the wind. Closing rebuilds the story list from the text box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace wolfpuff
{	
    public class LevelEditorSettingsForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown breath;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox hasWind;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown minTriesToWin;
        private System.Windows.Forms.TextBox story;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private InputPanel inputPanel1;

        public LevelEditorSettingsForm()
        {
            InitializeComponent();

            // The handlers are already attached at this point, so a value that differs from the
            // control's starting value runs breath_ValueChanged, which also resets BreathLeft.
            breath.Value = LevelEditorScreen.Instance.World.Wolf.InitialBreath;
            // Wind counts as present when the velocity has any nonzero length.
            if (LevelEditorScreen.Instance.World.WindVelocity.LengthSq() > 0)
                hasWind.Checked = true;
            else
                hasWind.Checked = false;

            minTriesToWin.Value = LevelEditorScreen.Instance.World.Wolf.MinTriesToWin;

            // Each line gets a trailing line break, so the text ends with an extra newline; the
            // Closing handler trims it off again.
            foreach(string line in LevelEditorScreen.Instance.World.Story)
                story.Text += line + Environment.NewLine;
        }
        #region Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.breath = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.hasWind = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.minTriesToWin = new System.Windows.Forms.NumericUpDown();
            this.story = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Close";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(7, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 20);
            this.label1.Text = "Breath";
            // 
            // breath
            // 
            this.breath.Location = new System.Drawing.Point(113, 4);
            this.breath.Name = "breath";
            this.breath.Size = new System.Drawing.Size(100, 22);
            this.breath.TabIndex = 1;
            this.breath.ValueChanged += new System.EventHandler(this.breath_ValueChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(7, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 20);
            this.label2.Text = "Has Wind";
            // 
            // hasWind
            // 
            this.hasWind.Location = new System.Drawing.Point(113, 60);
            this.hasWind.Name = "hasWind";
            this.hasWind.Size = new System.Drawing.Size(100, 20);
            this.hasWind.TabIndex = 4;
            this.hasWind.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(7, 34);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 20);
            this.label3.Text = "Min Tries To Win";
            // 
            // minTriesToWin
            // 
            this.minTriesToWin.Location = new System.Drawing.Point(113, 32);
            this.minTriesToWin.Name = "minTriesToWin";
            this.minTriesToWin.Size = new System.Drawing.Size(100, 22);
            this.minTriesToWin.TabIndex = 8;
            this.minTriesToWin.ValueChanged += new System.EventHandler(this.minTriesToWin_ValueChanged);
            // 
            // story
            // 
            this.story.Dock = System.Windows.Forms.DockStyle.Fill;
            this.story.Location = new System.Drawing.Point(0, 0);
            this.story.Multiline = true;
            this.story.Name = "story";
            this.story.Size = new System.Drawing.Size(232, 242);
            this.story.TabIndex = 12;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 268);
            this.tabControl1.TabIndex = 16;

            // 
            // tabPage1
            // 
            this.tabPage1.AutoScroll = true;
            this.tabPage1.Controls.Add(this.breath);
            this.tabPage1.Controls.Add(this.hasWind);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.minTriesToWin);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(240, 245);
            this.tabPage1.Text = "Settings";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.story);
            this.tabPage2.Location = new System.Drawing.Point(0, 0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(232, 242);
            this.tabPage2.Text = "Story";
            // 
            // LevelEditorSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tabControl1);
            this.Menu = this.mainMenu1;
            this.Name = "LevelEditorSettingsForm";
            this.Text = "LevelEditorSettingsForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.LevelEditorSettingsForm_Closing);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            // The soft input panel is turned off before the form closes.
            inputPanel1.Enabled = false;
            this.Close();
        }

        private void breath_ValueChanged(object sender, System.EventArgs e)
        {
            LevelEditorScreen.Instance.World.Wolf.InitialBreath = (int)breath.Value;
            // BreathLeft follows InitialBreath, so the edited level starts with full breath.
            LevelEditorScreen.Instance.World.Wolf.BreathLeft = LevelEditorScreen.Instance.World.Wolf.InitialBreath;
        }

        private void checkBox1_CheckStateChanged(object sender, System.EventArgs e)
        {
            // Only unchecking has an effect: it forces the wind to zero. Checking the box leaves
            // the velocity as it is.
            if (!hasWind.Checked)
                LevelEditorScreen.Instance.World.WindVelocity = TDMaths.Vector2.Zero;
        }

        private void minTriesToWin_ValueChanged(object sender, System.EventArgs e)
        {
            LevelEditorScreen.Instance.World.Wolf.MinTriesToWin = (int)minTriesToWin.Value;
        }

        private void LevelEditorSettingsForm_Closing(object sender, CancelEventArgs e)
        {
            // The whole text is trimmed, split by ReadLine, and each line trimmed again. Inner
            // blank lines stay as empty strings, while an empty box leaves Story empty because
            // ReadLine returns null at once.
            string storyText = story.Text.Trim();
            LevelEditorScreen.Instance.World.Story.Clear();
            System.IO.StringReader stringReader = new System.IO.StringReader(storyText);
            string line = stringReader.ReadLine();
            while(line != null)
            {
                LevelEditorScreen.Instance.World.Story.Add(line.Trim());
                line = stringReader.ReadLine();
            }
            stringReader.Close();
        }
    }
}
