/*
 * Runs a modeless find-and-replace dialog over the editor's script tabs. Find Next and Replace go
 * through Find, which builds a regular expression from the escaped search text and moves the
 * shared index field through the current page, wrapping to the next tab when all open scripts are
 * searched. Replace All uses RichTextBox.Find instead, walking the current box or every tab from
 * its start or end. The option flags mirror the checkboxes and radio buttons through two event
 * handlers. Closing only hides the form, so the index and the last searched page survive for the
 * next use.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace X3_Script_Editor
{
	public class FindReplace : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textFind;
		private System.Windows.Forms.Button buttonFindNext;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonReplace;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.CheckBox checkMatchCase;
		private System.Windows.Forms.CheckBox checkMatchWhole;
		private System.Windows.Forms.CheckBox checkSearchUp;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioCurrent;
		private System.Windows.Forms.RadioButton radioAll;
		private System.Windows.Forms.TextBox textReplace;
		private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonReplaceAll;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// These flags copy the check boxes and the scope radio buttons; every search reads them
		/// instead of the controls.
		/// </summary>
		private bool matchCase;
		private bool matchWholeWord;
		private bool searchUp;
		private bool fromStart;
		private bool searchCurrentOnly;
		private Editor editor;
		/// <summary>
		/// Offset in the searched text where the next search starts; Find replaces a negative value
		/// with the box's selection start and clamps a value past the end.
		/// </summary>
		private int index;
		private System.Windows.Forms.CheckBox checkFromStart;
		/// <summary>
		/// Page last searched, null until the first Find Next; ClickFindNext moves it from tab to
		/// tab in all-scripts mode.
		/// </summary>
		private ScriptPage currentPage;
		public FindReplace(Editor ed, string currentText, int start)
		{
			InitializeComponent();
			editor = ed;
			textFind.Text = currentText;
			matchCase = false;
			matchWholeWord = false;
			searchUp = false;
			fromStart = false;
			searchCurrentOnly = true;
			// A negative start lets Find begin at the caret on the first search.
			index = start;
		}

		/// <summary>
		/// Lets the caller reset the start offset while the form stays open.
		/// </summary>
		public int Position
		{
			set
			{
				index = value;
			}
			get
			{
				return index;
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindReplace));
			this.textFind = new System.Windows.Forms.TextBox();
			this.buttonFindNext = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonReplace = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.checkMatchCase = new System.Windows.Forms.CheckBox();
			this.checkMatchWhole = new System.Windows.Forms.CheckBox();
			this.checkSearchUp = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioAll = new System.Windows.Forms.RadioButton();
			this.radioCurrent = new System.Windows.Forms.RadioButton();
			this.textReplace = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonReplaceAll = new System.Windows.Forms.Button();
			this.checkFromStart = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();

			// textbox
			this.textFind.Location = new System.Drawing.Point(96, 8);
			this.textFind.Name = "textFind";
			this.textFind.Size = new System.Drawing.Size(272, 20);
			this.textFind.TabIndex = 0;

			// button findnext
			this.buttonFindNext.Location = new System.Drawing.Point(384, 8);
			this.buttonFindNext.Name = "buttonFindNext";
			this.buttonFindNext.Size = new System.Drawing.Size(75, 23);
			this.buttonFindNext.TabIndex = 1;
			this.buttonFindNext.Text = "Find Next";
			this.buttonFindNext.Click += new System.EventHandler(this.ClickFindNext);

			// label
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Find what:";

			// button replace
			this.buttonReplace.Location = new System.Drawing.Point(384, 44);
			this.buttonReplace.Name = "buttonReplace";
			this.buttonReplace.Size = new System.Drawing.Size(75, 23);
			this.buttonReplace.TabIndex = 3;
			this.buttonReplace.Text = "Replace";
			this.buttonReplace.Click += new System.EventHandler(this.ClickReplace);

			// button close
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(384, 120);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 4;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(this.ClickClose);

			// check match case
			this.checkMatchCase.Location = new System.Drawing.Point(8, 64);
			this.checkMatchCase.Name = "checkMatchCase";
			this.checkMatchCase.Size = new System.Drawing.Size(104, 24);
			this.checkMatchCase.TabIndex = 5;
			this.checkMatchCase.Text = "Match case";
			this.checkMatchCase.CheckedChanged += new EventHandler(ChangeSearchOptions);

			// check match whole
			this.checkMatchWhole.Location = new System.Drawing.Point(8, 82);
			this.checkMatchWhole.Name = "checkMatchWhole";
			this.checkMatchWhole.Size = new System.Drawing.Size(120, 24);
			this.checkMatchWhole.TabIndex = 6;
			this.checkMatchWhole.Text = "Match whole word";
			this.checkMatchWhole.CheckedChanged += new EventHandler(ChangeSearchOptions);

			// check search up
			this.checkSearchUp.Location = new System.Drawing.Point(8, 101);
			this.checkSearchUp.Name = "checkSearchUp";
			this.checkSearchUp.Size = new System.Drawing.Size(104, 24);
			this.checkSearchUp.TabIndex = 7;
			this.checkSearchUp.Text = "Search up";
			this.checkSearchUp.CheckedChanged += new EventHandler(ChangeSearchOptions);

			// groubox
			this.groupBox1.Controls.Add(this.radioAll);
			this.groupBox1.Controls.Add(this.radioCurrent);
			this.groupBox1.Location = new System.Drawing.Point(136, 64);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(232, 79);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Search";

			// radio button all
			this.radioAll.Location = new System.Drawing.Point(8, 40);
			this.radioAll.Name = "radioAll";
			this.radioAll.Size = new System.Drawing.Size(104, 24);
			this.radioAll.TabIndex = 1;
			this.radioAll.Text = "All open scripts";
			this.radioAll.Click += new EventHandler(ChangeSearchScope);

			// radio button current
			this.radioCurrent.Checked = true;
			this.radioCurrent.Location = new System.Drawing.Point(8, 16);
			this.radioCurrent.Name = "radioCurrent";
			this.radioCurrent.Size = new System.Drawing.Size(104, 24);
			this.radioCurrent.TabIndex = 0;
			this.radioCurrent.TabStop = true;
			this.radioCurrent.Text = "Current script";
			this.radioCurrent.CheckedChanged += new EventHandler(ChangeSearchScope);

			// replace text
			this.textReplace.Location = new System.Drawing.Point(96, 40);
			this.textReplace.Name = "textReplace";
			this.textReplace.Size = new System.Drawing.Size(272, 20);
			this.textReplace.TabIndex = 1;

			// label
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 10;
			this.label2.Text = "Replace with:";

			// button replace all
			this.buttonReplaceAll.Location = new System.Drawing.Point(385, 83);
			this.buttonReplaceAll.Name = "buttonReplaceAll";
			this.buttonReplaceAll.Size = new System.Drawing.Size(75, 23);
			this.buttonReplaceAll.TabIndex = 11;
			this.buttonReplaceAll.Text = "Replace All";
			this.buttonReplaceAll.Click += new System.EventHandler(this.ClickReplaceAll);

			// checkbox
			this.checkFromStart.Location = new System.Drawing.Point(8, 119);
			this.checkFromStart.Name = "checkFromStart";
			this.checkFromStart.Size = new System.Drawing.Size(104, 24);
			this.checkFromStart.TabIndex = 12;
			this.checkFromStart.Text = "From start";
			this.checkFromStart.CheckedChanged += new EventHandler(ChangeSearchOptions);
			
			// form
			this.AcceptButton = this.buttonFindNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(472, 154);
			this.Controls.Add(this.checkFromStart);
			this.Controls.Add(this.buttonReplaceAll);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textReplace);
			this.Controls.Add(this.textFind);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.checkSearchUp);
			this.Controls.Add(this.checkMatchWhole);
			this.Controls.Add(this.checkMatchCase);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonReplace);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonFindNext);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FindReplace";
			this.ShowInTaskbar = false;
			this.Text = "Find and Replace";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	
		private void ChangeSearchOptions(object sender, EventArgs e)
		{
			// All four check boxes share this handler, so the sender decides which flag changes.
			if (sender == checkMatchCase)
				matchCase = checkMatchCase.Checked;
			if (sender == checkMatchWhole)
				matchWholeWord = checkMatchWhole.Checked;
			if (sender == checkSearchUp)
				searchUp = checkSearchUp.Checked;
			if (sender == checkFromStart)
				fromStart = checkFromStart.Checked;
		}

		private void ChangeSearchScope(object sender, EventArgs e)
		{
			// Both radio buttons route here, and reading radioCurrent alone covers both, since
			// checking one unchecks the other.
			searchCurrentOnly = radioCurrent.Checked;
		}


        #region helper funcs

        protected string ConvertToHex(string s)
        {
            string hexString = "";
            char c;
            foreach (char tmp in s)
            {
                c = tmp;
                hexString += "\\u" + String.Format("{0:x4}", System.Convert.ToUInt32(c));
            }
            return hexString;
        }

        #endregion

        

        private void ClickFindNext(object sender, EventArgs e)
        {
            if (textFind.Text == "")
                return;
            // From start applies to one search only: the index goes to 0 and the box is unchecked.
            if (fromStart)
            {
                index = 0;
                checkFromStart.Checked = false;
            }
            if (currentPage == null)
                currentPage = editor.CurrentScript;

            if (currentPage == null)
                return;

            // Follows the tab the user has switched to, instead of the page searched last.
            if (!ReferenceEquals(currentPage, editor.CurrentScript))
            {
                currentPage = editor.CurrentScript;
                if (currentPage == null)
                    return;
            }
            
            if (searchCurrentOnly)
            {
                ScriptingBox current = currentPage.EditBox;
                int pos = Find(current);
                // With no match, the index wraps to the end (searching up) or the start, so the
                // next press searches the whole text again.
                if (pos == -1)
                {
                    if (searchUp)
                        index = current.Text.Length;
                    else
                        index = 0;
                    MessageBox.Show(this, "Could not find \"" + textFind.Text + "\"", "Find");
                }
            }
            else
            {
                if (currentPage == null)
                    return;

                // The loop stops once it reaches this page again after a full cycle through the
                // tabs.
                ScriptPage start = currentPage;

                if (currentPage.Closed)
                {
                    start = editor.CurrentScript;
                    currentPage = editor.CurrentScript;
                    if (currentPage == null) return;
                }
                do
                {
                    if (editor.ScriptTabs.TabCount > 0 && currentPage.EditBox != null)
                    {
                        try
                        {
                            ScriptingBox current = currentPage.EditBox;
                            int pos = Find(current);
                            if (pos == -1)
                            {
                                // Finds the current page's tab and steps to the next one, wrapping
                                // from the last tab back to tab 0.
                                int i = 0;
                                for (; i < editor.ScriptTabs.TabCount; i++)
                                {
                                    if (ReferenceEquals(editor.ScriptTabs.TabPages[i], currentPage))
                                    {
                                        if (i == editor.ScriptTabs.TabCount - 1)
                                        {
                                            i = 0;
                                            break;
                                        }
                                        else
                                        {
                                            i++;
                                            break;
                                        }
                                    }
                                }

                                currentPage = editor.ScriptTabs.TabPages[i] as ScriptPage;

                                // The next page is searched from its end or its start, depending
                                // on direction.
                                if (searchUp)
                                    index = currentPage.EditBox.Text.Length;
                                else
                                    index = 0;
                            }
                            else
                            {
                                // Selects the tab with the match, then scrolls editor.EditBox to
                                // its caret.
                                editor.ScriptTabs.SelectedTab = currentPage;
                                editor.EditBox.ScrollToCaret();
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is logged and the do-while condition is checked again.
                            Logger.LogError(ex, "Error while finding \"" + textFind.Text + "\"");
                        }
                    }
                }
                while (!ReferenceEquals(currentPage, start));

                // Reached only after the cycle has come back to the start page with no match.
                MessageBox.Show(this, "Could not find \"" + textFind.Text + "\"", "Find");
            }
        }

        /// <summary>
        /// Returns the offset where the next search should start, or -1 on no match, and stores it
        /// in index. Multiline makes ^ and $ match at line ends. For whole words, the escaped text
        /// is wrapped in whitespace-or-boundary groups, and the selection is moved past group 1.
        /// Example: in "a foo b", searching down for foo from 0 matches " foo " at 1 with length 5,
        /// so the selection starts at 2 with length 3 and index becomes 1+5-1 = 5.
        /// </summary>
        private int Find(ScriptingBox box)
        {
            string findWhat = textFind.Text;
            RegexOptions ops = RegexOptions.Multiline;
            if (searchUp)
                ops |= RegexOptions.RightToLeft;
            if (!matchCase)
                ops |= RegexOptions.IgnoreCase;

            string findWhatHex = ConvertToHex(findWhat);

            if (matchWholeWord)
                findWhatHex = @"(\s|^)" + findWhatHex + @"(\s|$)";

            string text = box.Text;
            if (index < 0)
                index = box.SelectionStart;
            if (index > box.Text.Length)
                index = box.Text.Length;
            if (!searchUp)
            {
                Regex rex = new Regex(findWhatHex, ops);
                // RightToLeft is not set here, so Match scans forward from index.
                Match m = rex.Match(text, index);
                if (m.Success)
                {
                    box.SelectionStart = m.Index;
                    box.SelectionLength = findWhat.Length;

                    index = m.Index + m.Length;

                    if (matchWholeWord)
                    {
                        box.SelectionStart += m.Groups[1].Length;
                        index -= m.Groups[2].Length;
                    }

                    box.ScrollToCaret();
                    return index;
                }
            }
            else
            {
                Regex rex = new Regex(findWhatHex, ops);
                // With RightToLeft set, Match scans leftward from index. Setting index to the
                // match start keeps the next upward search before this match.
                Match m = rex.Match(text, index);
                if (m.Success)
                {
                    box.SelectionStart = m.Index;
                    box.SelectionLength = findWhat.Length;

                    index = m.Index;

                    if (matchWholeWord)
                    {
                        box.SelectionStart += m.Groups[1].Length;
                        index += m.Groups[1].Length;
                    }

                    box.ScrollToCaret();
                    return index;
                }
            }
            return -1;
        }

		private void ClickReplace(object sender, EventArgs e)
		{
			// Replaces only when the selection equals the search text (ignoring case unless Match
			// case is on). It then moves on to the next match either way, searching down from
			// just past the replacement.
			if (string.Equals(editor.EditBox.SelectedText, textFind.Text, matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) && textFind.Text != "")
			{
				// Searching down, the next search starts after the inserted text: replacing a
				// selection at 10 with "bar" moves the index to 13. Searching up, the index stays
				// at the match start that Find set.
				if (!searchUp)
					index = editor.EditBox.SelectionStart + textReplace.Text.Length;
				editor.EditBox.SelectedText = textReplace.Text;
			}
			ClickFindNext(sender, e);
		}

		private void ClickReplaceAll(object sender, EventArgs e)
		{
			int numReplaced = 0;
			// With an empty replacement box, no search runs and the message reports 0
			// replacements.
			if (textReplace.Text != "")
			{
				if (textFind.Text == "")
					return;
				if (searchCurrentOnly)
				{
					if (editor.EditBox != null)
					{
						try
						{
							// The whole text is searched, from its start, or from its end when
							// searching up.
							index = searchUp ? editor.EditBox.Text.Length : 0;
							while (true)
							{
								// The match RichTextBox.Find returns is selected (Mono's Find
								// does not select it), so writing SelectedText replaces that
								// match. The loop runs once through the text, until Find returns
								// -1.
								RichTextBoxFinds ops = RichTextBoxFinds.None;
								if (matchCase)
									ops |= RichTextBoxFinds.MatchCase;
								if (matchWholeWord)
									ops |= RichTextBoxFinds.WholeWord;
								if (searchUp)
									ops |= RichTextBoxFinds.Reverse;

								if (!searchUp)
								{
									// Stops when no match fits between the start offset and the
									// end of the text.
									if (index + textFind.Text.Length > editor.EditBox.Text.Length)
										break;
									// Searches from index to the end of the text; the result is
									// the match start or -1.
									index = editor.EditBox.Find(textFind.Text, index, ops);
								}
								else
								{
									// Stops when fewer characters than the search text lie before
									// the offset.
									if (index - textFind.Text.Length < 0)
										break;
									// Searching backward between 0 and index; index then stays at
									// the match start, so the next reverse search ends before it.
									index = editor.EditBox.Find(textFind.Text, 0, index, ops);
								}

								if (index == -1)
									break;
								else
								{
									numReplaced++;
									editor.EditBox.Select(index, textFind.Text.Length);
									editor.EditBox.SelectedText = textReplace.Text;
									// the next search starts just past the replacement
									index += searchUp ? 0 : textReplace.Text.Length;
								}
							}
						}
						catch(Exception ex)
						{
							Logger.LogError(ex, "Error while replacing (all) \"" + textFind.Text + "\"");
						}
					}
				}
				else
				{
					if (textFind.Text == "")
						return;
					if (editor.ScriptTabs.TabCount > 0)
					{
						// Each open page is searched from its start, or from its end when
						// searching up.
						foreach (ScriptPage page in editor.ScriptTabs.TabPages)
						{
							if (page.EditBox != null)
							{
								try
								{
									index = searchUp ? page.EditBox.Text.Length : 0;
									while (true)
									{
										RichTextBoxFinds ops = RichTextBoxFinds.None;
										if (matchCase)
											ops |= RichTextBoxFinds.MatchCase;
										if (matchWholeWord)
											ops |= RichTextBoxFinds.WholeWord;
										if (searchUp)
											ops |= RichTextBoxFinds.Reverse;

										if (!searchUp)
										{
											if (index + textFind.Text.Length > page.EditBox.Text.Length)
												break;
											index = page.EditBox.Find(textFind.Text, index, ops);
										}
										else
										{
											if (index - textFind.Text.Length < 0)
												break;
											index = page.EditBox.Find(textFind.Text, 0, index, ops);
										}
										if (index == -1)
											break;
										else
										{
											// The search runs on page.EditBox, but the replacement
											// is written through editor.EditBox after this page's
											// tab is selected.
											editor.ScriptTabs.SelectedTab = page;
											editor.EditBox.Select(index, textFind.Text.Length);
											editor.EditBox.SelectedText = textReplace.Text;
											numReplaced++;
											index += searchUp ? 0 : textReplace.Text.Length;
										}
									}
								}
								catch(Exception ex)
								{
									Logger.LogError(ex, "Error while replacing (all) \"" + textFind.Text + "\"");
								}
							}
						}
					}
				}
			}
			// Shown on every path that does not return early, including when nothing was replaced.
			MessageBox.Show(this, "Made " + numReplaced.ToString() + " replacements.", "Find and replace");
		}

		private void ClickClose(object sender, EventArgs e)
		{
			// Hides instead of closing, so this instance keeps its options, index and current page
			// for reuse.
			Hide();
			editor.Focus();
		}
	}
}
