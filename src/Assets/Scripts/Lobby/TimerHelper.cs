using UnityEngine;
using System;

public class TimerHelper
{
	/// <summary>
	/// Formats the timer. if totalh hours > 24, return days remaining. else call FormatTimerHours
	/// </summary>
	/// <returns>The timer.</returns>
	/// <param name="span">Span.</param>
	public static string FormatTimer(TimeSpan span)
	{
		// Spans over 24 hours show whole days only, so hours are dropped. Example: 2 days 23 hours
		// shows as "2 <word>".
		string s = string.Empty;
		// Strictly greater, so exactly 24:00:00 falls through to "24:00:00".
		if (span.TotalHours > 24.0)
		{
			// The text is expected to hold word forms separated by '|'. Russian picks among three
			// forms by count. Other languages use the first form for one day and the second for
			// more.
			var words = LangManager.GetText(LangElement.UnlimDays).Split('|');
			string word = string.Empty;
			int days = span.Days;
			if (words.Length >= 3)
			{
				if (LangManager.GetCurrentLanguage() == LangType.RU)
				{
					word = RuHelper.GetDeclension(days, words[0], words[1], words[2]);
				}
				else
				{
					if (days > 1)
					{
						word = words[1];
					}
					else
					{
						word = words[0];
					}
				}
			}
			else
			{
				// With fewer than three forms, the whole unsplit text is used as the word.
				Debug.LogError("cannot split:" + LangElement.UnlimDays);
				word = LangManager.GetText(LangElement.UnlimDays);
			}

			s = string.Format("{0} {1}", days, word);
		}
		else
		{
			s = FormatTimerHours(span);
		}

		return s;
	}

	/// <summary>
	/// Formats the timer.
	/// </summary>
	/// <returns>The timer hours.</returns>
	/// <param name="span">Span.</param>
	public static string FormatTimerHours(TimeSpan span)
	{
		// Total hours truncated, not wrapped at 24. Example: 30h 5m 9s gives "30:05:09".
		int span_hours = (int)span.TotalHours;
		return string.Format("{0}:{1}:{2}", span_hours.ToString("D2"), span.Minutes.ToString("D2"), span.Seconds.ToString("D2"));
	}
}
