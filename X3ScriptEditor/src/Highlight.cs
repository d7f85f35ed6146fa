using System;
using System.Text.RegularExpressions;

namespace X3_Script_Editor
{
	/// <summary>
	/// Summary description for Highlight.
	/// </summary>
	public class Highlight
	{
		protected Regex _regex;
		protected string _start;
		protected string _end;

		public Highlight(string regex, string start, string end)
		{
			_regex = new Regex(regex, RegexOptions.Compiled);
			_start = start;
			_end = end;
		}

		public string ApplyTo(string line)
		{
			MatchCollection mc = _regex.Matches(line);

			// Matches are processed from last to first, so each insert leaves earlier positions
			// unchanged and each match's own index still marks its start.
			for (int i = mc.Count-1;i>=0;i--)
			{
				Match m = mc[i];
				int start = m.Index;
				int end = start + m.Value.Length;
				line = line.Insert(end, _end);
				line = line.Insert(start, _start);
			}
			return line;
		}

	}
}
