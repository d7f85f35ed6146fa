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
			string _tmp = line;
			MatchCollection mc = _regex.Matches(line);

			// Matches are processed from last to first, so each insert leaves earlier positions
			// unchanged. LastIndexOf on the shrinking copy finds each match's start.
			for (int i = mc.Count-1;i>=0;i--)
			{
				Match m = mc[i];
				int start = _tmp.LastIndexOf(m.Value);
				int end = start + m.Value.Length;
				line = line.Insert(end, _end);
				line = line.Insert(start, _start);
				_tmp = _tmp.Substring(0,start);
					
			}
			return line;
		}

	}
}
