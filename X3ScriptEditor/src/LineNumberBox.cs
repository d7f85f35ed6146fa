using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace X3_Script_Editor
{
	/// <summary>
	/// Read-only gutter holding zero-padded line numbers, kept in step with the editor by the
	/// scroll base class.
	/// </summary>
	public class LineNumberBox : SynchronisedScrollBox
	{
		public static System.Drawing.Font currentFont = new Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		// the highest number that can be shown (ie. 999 would allow 1 - 999)
		protected int _max;

		/// <summary>
		/// Creates a textbox that is numbered with line numbers for use with
		/// a code editor.
		/// </summary>
		/// <param name="max">The maximum number of lines that will be shown</param>
		public LineNumberBox(int max) : base()
		{
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_max = max;

			// Capacity is width plus newline per number, with slack, to avoid regrowth.
			System.Text.StringBuilder sb = new System.Text.StringBuilder((max.ToString().Length + 1) * (max) + 100);
			for (int i = 1; i < _max; i++)
			{
				string toppend = i.ToString();
				// Pads with zeros to the width of max, e.g. max 1000 gives "0007".
				if (toppend.Length < _max.ToString().Length)
				{
					System.Text.StringBuilder stuff = new System.Text.StringBuilder();
					while (stuff.Length < _max.ToString().Length - toppend.Length)
						stuff.Append("0");

					stuff.Append(toppend);
					toppend = stuff.ToString();
				}
				sb.Append(toppend);
				sb.Append("\n");
			}

			this.Text = sb.ToString();
			this.AcceptsTab = false;

			AutoWordSelection = false;
			this.ForeColor = Color.LightBlue;
			this.BackColor = Color.Black;
			this.Font = currentFont;
			this.WordWrap = false;
			this.ReadOnly = true;
			this.ScrollBars = RichTextBoxScrollBars.None;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Allows the control to be re-numbered dynamically.
		/// </summary>
		/// <param name="newmax">The new MAX number to show (ie. 999 would allow 1 - 999)</param>
		public void Renumber(int newmax)
		{

			int diff = newmax - _max;
			// Growing appends only new numbers; existing ones keep the old padding width, so
			// widths mix when max gains a digit.
			if (diff > 0)
			{
				// add diff more "numbers" to the string
				System.Text.StringBuilder sb = new System.Text.StringBuilder((newmax.ToString().Length + 1) * (newmax) + 100);
				sb.Append(this.Text);
				// Starting at the old max continues the sequence, since the old text ended at
				// max-1.
				for (int i = _max; i < newmax; i++)
				{
					string toppend = i.ToString();
					if (toppend.Length < newmax.ToString().Length)
					{
						System.Text.StringBuilder stuff = new System.Text.StringBuilder();
						while (stuff.Length < newmax.ToString().Length - toppend.Length)
							stuff.Append("0");

						stuff.Append(toppend);
						toppend = stuff.ToString();
					}
					sb.Append(toppend);
					sb.Append("\n");
				}

				this.Text = sb.ToString();
			}
			else
			{
				// remove diff "numbers" from the string (the end of it)
				System.Text.StringBuilder sb = new System.Text.StringBuilder((newmax.ToString().Length + 1) * (newmax) + 100);

				string[] lines = this.Lines;

				// Shrinking keeps the first newmax-1 lines, matching the numbers 1 to newmax-1.
				for (int i = 0; i < newmax - 1 && i < lines.Length; i++)
				{
					string s = lines[i];
					sb.Append(s);
					sb.Append("\n");
				}

				this.Text = sb.ToString();
			}

			_max = newmax;
		}
	}
}
