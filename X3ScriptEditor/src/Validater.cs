using System;
using System.Xml;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace X3_Script_Editor
{
	/// <summary>
	/// Validates all scripts by decompiling, recompiling and comparing them.
	/// </summary>
	public class Validater : System.Windows.Forms.Form
	{
		private Editor editor;
		private System.Windows.Forms.RichTextBox rtfResults;
		private System.Windows.Forms.Button buttonValidateAll;
		private System.Windows.Forms.Button buttonStop;
		private System.Windows.Forms.ProgressBar progressBar;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private BackgroundWorker thread;

		public Validater(Editor ed)
		{
			if (!Directory.Exists(ed.ThisDirectory+"/Output"))
			{
				Directory.CreateDirectory(ed.ThisDirectory+"/Output");
			}

			editor = ed;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			rtfResults.Font = new Font("Courier New",8.0f);
			rtfResults.ReadOnly = true;
			rtfResults.BackColor = Color.White;

			thread = new BackgroundWorker();
			thread.WorkerReportsProgress = true;
			thread.WorkerSupportsCancellation = true;
			thread.DoWork += new DoWorkEventHandler(ValidateAll);
			thread.ProgressChanged += new ProgressChangedEventHandler(ReportProgress);
			thread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ValidationComplete);

			buttonStop.Enabled = false;
			progressBar.Value = 0;
		}


		private void ClickValidateAll(object sender, System.EventArgs e)
		{
			buttonValidateAll.Enabled = false;
			buttonStop.Enabled = true;

			progressBar.Value = 0;
			rtfResults.Text = "Validating... please wait";

			thread.RunWorkerAsync();
		}


		private void ClickStop(object sender, System.EventArgs e)
		{
			buttonStop.Enabled = false;
			progressBar.Value = 0;
			// CancelAsync only sets a flag; ValidateAll checks it before each file, so the file in
			// progress finishes first and the summary covers only the files reached.
			thread.CancelAsync();
		}


		private void ReportProgress(object sender, ProgressChangedEventArgs args)
		{
			progressBar.Value = args.ProgressPercentage;
		}


		private void ValidationComplete(object sender, RunWorkerCompletedEventArgs args)
		{
			buttonValidateAll.Enabled = true;
			buttonStop.Enabled = false;
			progressBar.Value = 0;

			// Exceptions that escape ValidateAll, such as Directory.GetFiles failing on the folder
			// path, arrive here as args.Error and replace the whole text.
			if (args.Error != null)
			{
				rtfResults.Text = args.Error.Message;
				return;
			}
			// A stopped run still returns its partial summary, because ValidateAll breaks out of
			// its loop without flagging the result as cancelled.
			rtfResults.Text = args.Result as string;
		}


		/// <summary>
		/// Runs on the worker thread, so it only builds a string and hands it back through
		/// args.Result instead of touching the controls.
		/// </summary>
		private void ValidateAll(object sender, DoWorkEventArgs args)
		{
			Decompiler d = new Decompiler(editor.XData);
			Compiler c = new Compiler(editor.XData);
			BackgroundWorker worker = sender as BackgroundWorker;
			string results = "";


			results = "Validating all scripts in ";
			if (editor.GameMode == GameMode.X2) results += editor.X2ScriptsDirectory;
			if (editor.GameMode == GameMode.X3) results += editor.X3ScriptsDirectory;
			if (editor.GameMode == GameMode.X3TC) results += editor.X3TCScriptsDirectory;
			if (editor.GameMode == GameMode.X3AP) results += editor.X3APScriptsDirectory;
			results += "\n\n";

			string dir = "";
			if (editor.GameMode == GameMode.X2) dir = editor.X2ScriptsDirectory;
			if (editor.GameMode == GameMode.X3) dir = editor.X3ScriptsDirectory;
			if (editor.GameMode == GameMode.X3TC) dir = editor.X3TCScriptsDirectory;
			if (editor.GameMode == GameMode.X3AP) dir += editor.X3APScriptsDirectory;
			string[] files = Directory.GetFiles(dir);

			int errorCount, diffsCount, minorCount, okayCount, checkCount;
			int i, progress;
			errorCount = diffsCount = minorCount = okayCount = checkCount = 0;

			for (i=0;i<files.Length;i++)
			{
				string file = files[i];

				if (worker.CancellationPending)
				{
					break;
				}

				// calculate progress
				progress = i * 100 / files.Length;
				// Progress is the share of files already finished: the fourth of eight files (i =
				// 3) reports 37, and the bar never reaches 100 inside the loop.
				worker.ReportProgress(progress);


				string extension = Path.GetExtension(file).ToUpper();
				string filename = Path.GetFileName(file);
				// Extensions are compared upper-cased, so .xml and .Pck both qualify; other files
				// are skipped and left out of checkCount.
				if ((extension == ".XML") || (extension == ".PCK"))
				{
					checkCount++;
					results += String.Format("Checking {0,-50}",filename);
					try
					{
						Script s = d.decompile(file, editor.GameMode);

						ArrayList output = s.outputToText();
						Script s2 = c.parse(output, s.Arguments, file, editor.GameMode);
						s2.Name = s.Name;
						s2.ScriptVersion = s.ScriptVersion;
						s2.SectorRefs = s.SectorRefs;
						s2.GameVersion = s.GameVersion;
						s2.Description = s.Description;
						s2.Command = s.Command;

						s2.outputToXML(editor.ThisDirectory+"/Output/"+s.Name+".xml", true);

						// compare
						int res = d.validate(file, editor.ThisDirectory+"/Output/"+s.Name+".xml");

						// Comparison codes: 0 counts as okay, 1 as minor, 2 as failed and -1 as an
						// error; any other value adds only a line break and is counted nowhere.
						if (res == 0)
						{
							results += "Valid"; okayCount++;
						}
						else if (res == 1)
						{
							results += "Differences in hidden commands"; minorCount++;
						}
						else if (res == 2)
						{
							results += "Differences detected in code"; diffsCount++;
						}
						if (res != -1)
						{
							results += "\n";
						}
						else
						{
							results += "Error during comparison\n";
							errorCount++;
						}
					}
					catch (XSE_FileReadErrorException ex)
					{
						// A failure in any step marks only this file as an error, and the loop
						// goes on to the next file.
						results += "Error while reading file:\n\t"+ex.Message+"\n";
						Logger.LogError(ex,"Error during comparison");
						errorCount++;
					}
					catch (Exception e)
					{
						results += "Error while loading file:\n\t"+e.Message+"\n";
						Logger.LogError(e,"Error during comparison");
						errorCount++;
					}
				}
			}

			results += "\n\n"+checkCount.ToString()+" files checked\n";
			// Percentages use integer division and round down, so 2 okay out of 3 shows 66%; the
			// checks against zero keep an empty folder from dividing by zero.
			results += "- Okay:   "+okayCount.ToString()+" ("+(checkCount > 0 ? okayCount*100/checkCount : 0).ToString()+"%) \n";
			results += "- Failed: "+diffsCount.ToString()+" ("+(checkCount > 0 ? diffsCount*100/checkCount : 0).ToString()+"%) \n";
			results += "- Minor:  "+minorCount.ToString()+" ("+(checkCount > 0 ? minorCount*100/checkCount : 0).ToString()+"%) \n";
			results += "- Errors: "+errorCount.ToString()+" ("+(checkCount > 0 ? errorCount*100/checkCount : 0).ToString()+"%) \n";

			args.Result = results;
		}


		/// <summary>
		/// Return 0 if files are identical
		/// Return 1 if any command data is different
		/// Return 2 if any code data is different
		/// Return -1 for error
		/// </summary>
		/// <param name="file1">File 1</param>
		/// <param name="file2">File 2</param>
		/// <returns></returns>
		public int Validate(string file1, string file2)
		{
			// Compares the first ten children of the first element under codearray in each file,
			// matching them by position and comparing their inner XML.
			try
			{
				XmlDocument x1 = new XmlDocument();
				XmlDocument x2 = new XmlDocument();

				x1.Load(file1);
				x2.Load(file2);

				int result = 0;

				XmlNode node = x1.DocumentElement;
				XmlNode node2 = x2.DocumentElement;

				XmlNode codenode = node.SelectSingleNode("codearray").ChildNodes[0];
				XmlNode codenode2 = node2.SelectSingleNode("codearray").ChildNodes[0];

				for (int idx=0;idx<10;idx++)
				{
					XmlNode cn, cn2;
					cn = codenode.ChildNodes[idx];
					cn2 = codenode2.ChildNodes[idx];

					string content = cn.InnerXml;
					string content2 = cn2.InnerXml;

					// Child 8 is the only one whose difference counts as minor; result < 2 keeps a
					// major difference found earlier from being lowered, and a later major
					// difference still raises the result to 2.
					if (idx == 8)
					{
						if ((content != content2) && (result<2))
						{
							result = 1;
						}
					}
					else if (content != content2)
					{
						result = 2;
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				// A load failure, a missing codearray or fewer than ten children all end up here
				// through the thrown exception; the message goes into the results box and -1 is
				// returned.
				rtfResults.Text += "Error during validation\n\t"+ex.Message+"\n";
			}
			return -1;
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


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Validater));
			this.rtfResults = new System.Windows.Forms.RichTextBox();
			this.buttonValidateAll = new System.Windows.Forms.Button();
			this.buttonStop = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// rtfResults
			// 
			this.rtfResults.Location = new System.Drawing.Point(13, 12);
			this.rtfResults.Name = "rtfResults";
			this.rtfResults.Size = new System.Drawing.Size(688, 520);
			this.rtfResults.TabIndex = 0;
			this.rtfResults.Text = "";
			// 
			// buttonValidateAll
			// 
			this.buttonValidateAll.Location = new System.Drawing.Point(707, 12);
			this.buttonValidateAll.Name = "buttonValidateAll";
			this.buttonValidateAll.Size = new System.Drawing.Size(75, 23);
			this.buttonValidateAll.TabIndex = 1;
			this.buttonValidateAll.Text = "Validate All";
			this.buttonValidateAll.UseVisualStyleBackColor = true;
			this.buttonValidateAll.Click += new System.EventHandler(this.ClickValidateAll);
			// 
			// buttonStop
			// 
			this.buttonStop.Location = new System.Drawing.Point(707, 41);
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Size = new System.Drawing.Size(75, 23);
			this.buttonStop.TabIndex = 2;
			this.buttonStop.Text = "Stop";
			this.buttonStop.UseVisualStyleBackColor = true;
			this.buttonStop.Click += new System.EventHandler(this.ClickStop);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(13, 538);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(688, 25);
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.progressBar.TabIndex = 3;
			// 
			// Validater
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(794, 575);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.buttonStop);
			this.Controls.Add(this.buttonValidateAll);
			this.Controls.Add(this.rtfResults);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Validater";
			this.Text = "Validater";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
