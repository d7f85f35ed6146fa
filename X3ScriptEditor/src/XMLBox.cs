/*
 * A rich text box that rewrites its own plain text as coloured RTF after every change: tags and
 * quoted strings get their own colours, and error lines, when given, turn red. Each Highlight
 * object wraps its matches in a placeholder plus a digit, and Highlight() then escapes RTF
 * characters and turns the placeholders into colour switches under a fixed header. The _updating
 * flag blocks re-entry, and while it is set WndProc drops paint messages so the box is not drawn
 * mid-rewrite.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Text;

namespace X3_Script_Editor
{
	/// <summary>
	/// Summary description for XMLBox.
	/// </summary>
	public class XMLBox : SynchronisedScrollBox
	{
		private const int WM_PAINT = 0x000F;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		protected string _Header;
		protected ArrayList _highlights;
		protected ArrayList _dndFilenames;
		protected bool _updating;
		protected Editor _editor;


		public XMLBox():base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			AcceptsTab = true;
			AutoWordSelection = true;
			ForeColor = Color.Black;
			BackColor = Color.White;
			Font = new Font("Courier New",8.25f,FontStyle.Regular,GraphicsUnit.Point, ((System.Byte)(0)));
			WordWrap = false;
			ScrollBars = RichTextBoxScrollBars.Both;

			_Header  = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033";
			_Header += @"{\fonttbl{\f0\fnil\fcharset0 Courier New;}}";
			// The colour table starts with an empty entry, so \cf1 is black, \cf2 the tag colour,
			// \cf3 the string colour and \cf4 red, matching the placeholder digits.
			_Header += @"{\colortbl ;";
			_Header +=	 @"\red0\green0\blue0;";
			_Header +=	 @"\red0\green128\blue255;";
			_Header +=	 @"\red128\green0\blue255;";
			_Header +=	 @"\red255\green0\blue0;";
			_Header += @"}";
			_Header += @"\viewkind4\uc1\pard\cf1\f0\fs17 ";
			 
			_highlights = new ArrayList();
			// Both highlights close with digit 1, which resets to black; a tag match covers only
			// the opening name or the closing bracket, so attribute names stay black.
			_highlights.Add(new Highlight("<[A-Za-z/]+|/?>","╚2","╚1"));
			_highlights.Add(new Highlight("\"[^\"]*\"","╚3","╚1"));

			TextChanged += new EventHandler(Update);

			SynchronisedScrollBox.ScrollEvent -= new VerticalScroll(scroll);

			_updating = false;
		}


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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AllowDrop = true;
			this.HideSelection = false;
			this.Size = new System.Drawing.Size(320, 240);
			this.ResumeLayout(false);
		}
		#endregion

		public bool Updating
		{
			get
			{
				return _updating;
			}
			set
			{
				_updating = value;
			}
		}
		

		protected Win32.Point _storedScrollPos;
		protected int _storedCursorPos;

		public void StorePosition()
		{
			_storedScrollPos = GetScrollBarPosition();
			_storedCursorPos = SelectionStart;
		}

		public void RestorePosition()
		{
			RestorePosition(true);
		}

		/// <summary>
		/// With resetPos false only the scroll position comes back; otherwise the caret returns
		/// too, clamped to the text length in case the text got shorter.
		/// </summary>
		public void RestorePosition(bool resetPos)
		{
			SetScrollBarPosition(_storedScrollPos);
			if (resetPos)
			{
				if (_storedCursorPos < Text.Length)
					SelectionStart = _storedCursorPos;
				else
					SelectionStart = Text.Length;
			}
		}

		public void Update(object sender, EventArgs args)
		{
			UpdateText();
		}


		public void UpdateText()
		{
			Highlight();
		}


		public void Highlight()
		{
			// Setting Rtf raises TextChanged, so the flag and the unhooked handler keep the
			// rewrite from triggering itself; an outside Updating = true also turns this into a
			// no-op.
			if (_updating) return;

			_updating = true;

			Win32.Point p = GetScrollBarPosition();
			int i = SelectionStart;

			TextChanged -= new EventHandler(Update);

			StringBuilder b = new StringBuilder((int)(this.Text.Length*1.2));

			b.Append(_Header);

			String[] lines = Lines;
			int count = 0;

			
			foreach (String line in lines)
			{
				string s = line;
				// Backslashes are doubled before any control words are added, so only the user's
				// own backslashes are escaped.
				s = s.Replace(@"\","\\\\");

				if (s.Length == 0)
				{
					// \par goes between lines and not after the last one, so the rendered text
					// gains no trailing empty line.
					if (count++ != lines.Length-1) b.Append(@"\par ");
					continue;
				}

				foreach (Highlight h in _highlights)
				{
					s = h.ApplyTo(s);
				}

				s = Regex.Replace(s,"{","\\{");
				s = Regex.Replace(s,"}","\\}");
				// For <a x="1"> the markers give ╚2<a╚1 x=╚3"1"╚1╚2>╚1, which becomes \cf2 <a\cf1
				// x=\cf3 "1"\cf1 \cf2 >\cf1 ; RTF takes the space after each control word as its
				// delimiter.
				s = Regex.Replace(s,"╚(\\d)", @"\cf$1 ");

				b.Append(s);
				if (count++ != lines.Length-1) b.Append(@"\par ");
			}

			Rtf = b.ToString();

			TextChanged += new EventHandler(Update);

			SelectionStart = i;
			SetScrollBarPosition(p);

			_updating = false;

			Invalidate();
		}


		/// <summary>
		/// errorLines holds 1-based line numbers as strings in ascending order; only the front
		/// entry is compared, and matched entries are removed from the caller's list.
		/// </summary>
		public void Highlight(ArrayList errorLines)
		{
			if (_updating) return;

			_updating = true;

			Win32.Point p = GetScrollBarPosition();
			int i = SelectionStart;

			TextChanged -= new EventHandler(Update);

			StringBuilder b = new StringBuilder((int)(this.Text.Length*1.2));

			b.Append(_Header);

			String[] lines = Lines;
			int count = 0;

			
			foreach (String line in lines)
			{
				string s = line;
				s = s.Replace(@"\","\\\\");

				if (s.Length == 0)
				{
					// an error on an empty line is used up here, so later error lines still match
					if (errorLines.Count > 0 && count + 1 == Int32.Parse(errorLines[0] as string))
						errorLines.RemoveAt(0);
					if (count++ != lines.Length-1) b.Append(@"\par ");
					continue;
				}

				string strErr = (errorLines.Count>0)?errorLines[0] as string:"0";

				if ((count+1) == Int32.Parse(strErr))
				{
					errorLines.RemoveAt(0);
					s = s.Insert(0, @"\cf4 ");
					s = s + @"\cf1 ";
					s = Regex.Replace(s,"{","\\{");
					s = Regex.Replace(s,"}","\\}");
				}
				else
				{
					foreach (Highlight h in _highlights)
					{
						s = h.ApplyTo(s);
					}
					s = Regex.Replace(s,"{","\\{");
					s = Regex.Replace(s,"}","\\}");
					s = Regex.Replace(s,"╚(\\d)", @"\cf$1 ");
				}

				b.Append(s);
				if (count++ != lines.Length-1) b.Append(@"\par ");
			}

			Rtf = b.ToString();

			TextChanged += new EventHandler(Update);

			SelectionStart = i;
			SetScrollBarPosition(p);

			_updating = false;

			Invalidate();

		}


		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch(m.Msg)
			{
				case WM_PAINT:
					// Paint messages are dropped while _updating is set; Highlight calls
					// Invalidate after clearing the flag, so the box is redrawn once with the new
					// content.
					if (!_updating)
					{
						base.WndProc(ref m);
					}
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}
	}

}
