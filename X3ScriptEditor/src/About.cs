/*
 * Shows a fixed-border dialog with one read-only rich text box, which the constructor fills with a
 * credits text that includes the version and release values read from Editor. The text box follows
 * the form's size on resize, and clicking a link in it opens that link.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace X3_Script_Editor
{
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RichTextBox rtfAbout;
		/// <summary>
		/// Stays null in this form, so Dispose skips it and only the base form is disposed.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public About()
		{
			InitializeComponent();
			// Overwrites the designer's placeholder text, so it must run after
			// InitializeComponent; the version line joins Editor.Version1 and Editor.Version2 with
			// a dot, as in 2.5.
			rtfAbout.Text = 
				"EXSCRIPTOR" +
				"\nX3 External Script Editor" +
				"\nVersion " + Editor.Version1 + "." + Editor.Version2 +
				"\nReleased " + Editor.ReleaseDate +
				"\n\n" + 
				"Acknowledgements and thanks to twinshade for the X3 file system interface, which was released under the zlib licence. Thanks also to the following people for supporting the Exscriptor & helping to solve various bugs:\n\n- Nova_Kestrel\n- PilotMarlow\n- Drovan\n- Talvino (Ferrox42)\n- hangarsmith\n- Reef_Runner\n- Duskmole\n- SandHawk\n- brelloc\n- tkvandel\n- (---__MILO__---)\n- quietkelp\n- zr7741\n- ventrix\n- Varn55\n- Orsamund\n- Silvaren\n- Kordvel\n- GrumpyGnome\n- FoX_NOR\n- Pindle.Hart\n- q4uiet\n- anyhow34\n- DeOmi\n- Brightprism\n- Ziege456\n- RVNKT\n- jjtailor\n- CrowKL7\n- SamTheBuilder\n- n2.Lia\n- lumitorius\n- OrbitBaron\n- Alan P.T. Morrow\n- BakedQuirk\n- Tyvorra\n- Lord_Frenzy\n- kpl\n- zed440113\n- ProfMoosely\n- B.Veldran\n- EmberToSmoke\n- trvk\n- Calder\n- blorpinator\n- Styxel_B\n- w4nd3r3r\n- VoidFizz\n- mr. otter\n\n" +
				"Thanks to Velquist for helping with the update to X3AP and saving me time." +
				"\n\n" +
				"Particular thanks go to hangarsmith for stimulating ideas for V2 and extra special thanks to Nova_Kestrel for prividing hosting at the www.starlit-hosting.example site!" +
				"\n\n" +
				"Additional thanks to tqr for the new C# XOA Virtual File System." +
				"\n\n" +
				"Finally thanks to Egosoft for making the X games!" +
				"\n\n" +
				"Visit the Exscriptor thread at the Egosoft forum for latest updates: http://forum.egosoft.com/viewtopic.php?t=211689";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a call with disposing true releases the component container; both paths then
			// reach the base Dispose.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
			this.rtfAbout = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// rtfAbout
			// 
			this.rtfAbout.Location = new System.Drawing.Point(8, 8);
			this.rtfAbout.Name = "rtfAbout";
			this.rtfAbout.ReadOnly = true;
			this.rtfAbout.Size = new System.Drawing.Size(296, 256);
			this.rtfAbout.TabIndex = 0;
			this.rtfAbout.Text = "rtfAbout";
			this.rtfAbout.LinkClicked +=new LinkClickedEventHandler(LinkClicked);
			// 
			// About
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 273);
			this.Controls.Add(this.rtfAbout);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.Text = "About";
			this.Resize += new EventHandler(resize);
			this.ResumeLayout(false);
		}
		#endregion

		private void resize(object sender, EventArgs e)
		{
			// Subtracts fixed margins from the form's outer size, so a form 320 pixels wide gives
			// a box 296 wide, the width the designer sets.
			rtfAbout.Width = this.Width - 24;
			rtfAbout.Height = this.Height - 44;
		}

		private void LinkClicked(object sender, LinkClickedEventArgs e)
		{
			// Hands the clicked link text to Process.Start, which opens it with the system's
			// default handler.
			System.Diagnostics.Process.Start(e.LinkText);
		}
	}
}
