/*
 * Holds one line of dialog as public fields. Either constructor stores speaker, title and body and
 * sets the same starting flags and counters; the five-argument one also stores subtitle and hint.
 * Fields that neither constructor sets, such as the arrays, Note, Footer and Priority, keep their
 * defaults (null, zero or false) until other code assigns them.
 */
using Resources;

namespace Simulation2
{
	internal class DialogLine
	{
		public DialogLine(string speaker, string title, string body)
		{
			this.Identifier = StringTable.Text48();
			this.Speaker = speaker;
			this.Body = body;
			this.Title = title;
			// Starts at -1, a value that no zero-based array position can take.
			this.SelectedIndex = -1;
			this.MaxLength = 18;
			this.IsHighlighted = false;
			this.IsAnimated = false;
			this.IsEnabled = true;
			this.IsCompleted = false;
			this.DisplayName = StringTable.Text48();
		}

		public DialogLine(string speaker, string title, string body, string subtitle, string hint)
		{
			this.Identifier = StringTable.Text48();
			this.Speaker = speaker;
			this.Body = body;
			this.Title = title;
			this.SelectedIndex = -1;
			this.MaxLength = 18;
			this.IsHighlighted = false;
			this.IsAnimated = false;
			this.IsEnabled = true;
			this.IsCompleted = false;
			this.DisplayName = StringTable.Text48();
			this.Subtitle = subtitle;
			// Caption is filled from the subtitle argument, so both start out equal.
			this.Caption = subtitle;
			this.Hint = hint;
		}

		public string Speaker;

		public string Title;

		public string Body;

		public string Note;

		public string Footer;

		public string Identifier;

		public int[] Widths;

		public int[] Heights;

		public int[] Delays;

		public string[] Labels;

		public string[] Options;

		public string Tag;

		public string Category;

		public int[] Counts;

		public int Index;

		public int Priority;

		public bool IsVisible;

		public bool IsLocked;

		public string Subtitle;

		public string Caption;

		public string Hint;

		public string Icon;

		public string Sound;

		public int[] Rewards;

		public int Duration;

		public int SelectedIndex;

		public int MaxLength;

		public bool IsHighlighted;

		public bool IsAnimated;

		public bool IsEnabled;

		public bool IsCompleted;

		public string DisplayName;

		public string[] StopPoints;
	}
}
