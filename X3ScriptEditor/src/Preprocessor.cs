using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace X3_Script_Editor
{
	public class PreprocessorFunction
	{
		public List<string> Parameters = new List<string>();

		public PreprocessorFunction(string name, List<string> paramList, string retVar = "")
		{
			this.Name = name;

			foreach (string param in paramList)
			{
				// Substring(1) drops the parameter's first character (its '$'), e.g. "$x" in "f"
				// becomes "$f.x".
				Parameters.Add("$" + name + "." + param.Substring(1));
			}

			this.ReturnVar = retVar;
		}


		public string Name { get; set; }
		public string ReturnVar { get; set; }
	}

	public class Preprocessor
	{
		private ArrayList errors;
		private int numIterators;

		// Whether to run the postprocessor after the preprocessor
		private bool postProcess;

		private Editor editor;

		public Preprocessor(Editor ed)
		{
			editor = ed;
			errors = new ArrayList();
			numIterators = 0;
			postProcess = true;
		}

		public bool PostProcess
		{
			get
			{
				return postProcess;
			}
			set
			{
				postProcess = value;
			}
		}

		public ArrayList Errors
		{
			get
			{
				return errors;
			}
		}

		/// <summary>
		/// Expands foreach, for and dim shorthand in place, then ensures a trailing return; true
		/// when no errors were recorded.
		/// </summary>
		public bool Preprocess(ScriptingBox EditBox)
		{
			errors.Clear();
			numIterators = 0;

			for (int i = 0; i < EditBox.Lines.Length; i++)
			{
				string line = EditBox.Lines[i].Trim();
				if (line.StartsWith("foreach"))
				{
					// instead of having $array.array[$array.i], just use $array[$array.iter]

					// split it first into parts
					string[] parts = line.Split(new char[] { ' ', '\t', '=' });
					ArrayList items = new ArrayList();
					// remove the empty entries
					foreach (string s in parts)
					{
						if (s.Length > 0) items.Add(s);
					}

					if (items.Count != 4)
					{
						errors.Add("Preprocessor error - malformed foreach loop on line " + (i + 1) + "\n");
						continue;
					}

					// Each foreach gets its own counter, e.g. the second loop uses "$iterator.2",
					// so nested loops do not share one.
					string var = "$iterator." + (++numIterators);
					string it = items[1] as string;
					string arr = items[3] as string;

					// put it all together
					string result = "*- " + line + "\n";
					result += var + " = size of array " + arr + "\n";
					result += "while " + var + "\n";
					// The counter counts down from the size, so the array is walked from the last
					// element to index 0.
					result += "dec " + var + " =\n";
					result += it + " = " + arr + "[" + var + "]\n";

					// replace the original line with the preprocessed one
					ReplaceLine(EditBox, i, line, result);
				}
				else if (line.StartsWith("for "))
				{
					// split it first into parts
					string[] parts = line.Split(new char[] { ' ', '\t', '=' });
					ArrayList items = new ArrayList();
					// remove the empty entries
					foreach (string s in parts)
					{
						if (s.Length > 0) items.Add(s);
					}

					if (items.Count != 7)
					{
						errors.Add("Preprocessor error - malformed for loop on line " + (i + 1) + "\n");
						continue;
					}

					string var = items[1] as string;
					string start = items[2] as string;
					string end = items[4] as string;
					string dir = items[5] as string;
					string value = items[6] as string;

					// put it all together
					string result = "*- " + line + "\n" + var;
					if (dir == "inc")
					{
						// Start is offset by one step because the loop body adds the step before
						// use, e.g. "for $i = 0 to 5 step 1 inc" style yields -1 first, then 0.
						result += " = " + start + " - " + value + "\n";
						result += "while " + var + " < " + end + "\n";
						result += var + " = " + var + " + " + value + "\n";
					}
					else if (dir == "dec")
					{
						result += " = " + start + " + " + value + "\n";
						result += "while " + var + " > " + end + "\n";
						result += var + " = " + var + " - " + value + "\n";
					}
					else
					{
						errors.Add("Preprocessor error - " + dir + " is not a valid iteration direction. Use 'inc' or 'dec'. (line " + (i + 1) + ")\n");
						continue;
					}

					// The step is checked after building the text but before replacing, so a zero
					// step leaves the line untouched.
					if (value == "0")
					{
						errors.Add("Preprocessor error - Cannot have step of 0 in a for loop because it will lead to an infinite loop (line " + (i + 1) + ")\n");
						continue;
					}

					// replace the original line with the preprocessed one
					ReplaceLine(EditBox, i, line, result);
				}
				// [>variable<] = {[>expression1<](, \n*[>expression<]{, }\n*)[>expressionn+1<]}
				else if (line.StartsWith("dim"))
				{
					string variable, varName, array;
					string[] parts;
					ArrayList items;

					// A dim line without '=', a variable or a value is an error.
					try
					{
						variable = line.Substring(0, line.IndexOf('='));

						array = line.Substring(line.IndexOf('=') + 1).Trim();

						varName = variable.Substring(variable.IndexOf('$')).Trim();

						// Strips the first and last character, assumed to be the braces.
						array = array.Substring(1, array.Length - 2).Trim();
					}
					catch (Exception)
					{
						errors.Add("Preprocessor error - malformed array declaration on line " + (i + 1) + "\n");
						continue;
					}

					parts = array.Split(new char[] { ',' });
					items = new ArrayList();

					foreach (string s in parts)
					{
					if (s.Length > 0)
						items.Add(s.Trim());
					}

					if (items.Count == 0)
					{
						errors.Add("Preprocessor error - Invalid array declaration (nothing to instantiate with) on line " +
							(i + 1) + ")\n");
						continue;
					}

					// The element count after ':' tells Postprocess how many generated lines to
					// skip.
					string result = "*- " + line + " :" + items.Count + "\n";

					result += varName + " = array alloc: size=" + items.Count + "\n";

					int z = 0;

					foreach (string e in items)
					{
						result += varName + "[" + z + "] = " + e + "\n";

						z++;
					}

					ReplaceLine(EditBox, i, line, result);
				}
			}

			CheckEndsWithReturn(EditBox);

			return errors.Count == 0;
		}

		/// <summary>
		/// Replaces the macro on line i only, so the same text inside another line stays.
		/// </summary>
		private static void ReplaceLine(ScriptingBox EditBox, int i, string line, string result)
		{
			string[] lines = EditBox.Lines;
			lines[i] = lines[i].Replace(line, result);
			EditBox.Text = string.Join("\n", lines);
		}

		/// <summary>
		/// Appends "return null" when the last non-blank line is not a return; false when it had to
		/// add one or the script is empty.
		/// </summary>
		public bool CheckEndsWithReturn(ScriptingBox EditBox)
		{
			// Don't try to process an empty script.
			if (EditBox.Lines.Length == 0)
				return false;

			int i = EditBox.Lines.Length - 1;

			bool foundReturn = false;

			for (; i >= 0; --i)
			{
				string trimmed = EditBox.Lines[i];

				if (trimmed.Trim().StartsWith("return"))
				{
					foundReturn = true;
					break;
				}

				if (trimmed.Trim().Length > 0)
				{
					foundReturn = false;
					break;
				}
			}

			if (!foundReturn)
			{
				EditBox.Text += "\nreturn null\n";
				return false;
			}

			return true;
		}

		public void Postprocess(ScriptingBox EditBox)
		{
			ArrayList results = new ArrayList();

			// for each line in the input text, remove any preprocessed statements
			for (int i = 0; i < EditBox.Lines.Length; i++)
			{
				string line = EditBox.Lines[i].Trim();
				// a decompiled script gives the macro line back as a comment, "* - for ..."
				if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\* - (foreach|for|dim)"))
					line = "*-" + line.Substring(3);
				if (line.StartsWith("*- foreach"))
				{
					results.Add(line.Substring(3));
					// Skips the four generated lines plus the blank line left by the trailing
					// newline of the expansion.
					i += 5;
				}
				else if (line.StartsWith("*- for"))
				{
					results.Add(line.Substring(3));
					i += 4;
				}
				else if (line.StartsWith("*- dim"))
				{
					// The count follows the last ':', as an element may hold one too.
					string numberOf = line.Substring(line.LastIndexOf(":") + 1);
					int num;
					try
					{
						num = int.Parse(numberOf);
						results.Add(line.Substring(3, line.LastIndexOf(":") - 3));
						// Skips the alloc line, num element lines and the blank line.
						i += num + 2; // to skip a blank line
						continue;
					}
					catch (Exception) { }
					errors.Add("Postprocessing error - macro definition altered on line " + (i + 1) + "\n");
					return;
				}
				else
					results.Add(line);
			}

			// this next part removes blank lines at the end of the script
			// goes backwards from the end and removes \n's, but stops when it hits the script
			// should work in most cases.
			for (int i = results.Count - 1; i > 0; i--)
			{
				if ((results[i] as string) == "")
				{
					results.RemoveAt(i);
					continue;
				}
				break;
			}

			// set the script to the result!
			EditBox.Updating = true;
			EditBox.Text = "";
			foreach (string line in results)
			{
				EditBox.Text = EditBox.Text + line + "\n";
			}
			EditBox.Updating = false;
		}
	}
}
