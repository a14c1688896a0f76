/*
 * Shortens or line-wraps strings for fixed-width text display.
 */
using System.Text;

public static class StringExtensions {

    public static string ShortenTo(this string stringToShorten, int shortenedLength)
	{
		if (shortenedLength >= stringToShorten.Length)
		{
			return stringToShorten;
		}

		// The result is exactly shortenedLength long, including the "...": "Hello World" shortened
		// to 8 gives "Hello...". A shortenedLength below 3 makes Substring throw.
		return stringToShorten.Substring(0, shortenedLength - 3) + "...";
	}

	/// <summary>
	/// Breaks text into lines of at most fitLength characters. It scans back from startIndex +
	/// fitLength for a space and turns it into a newline; if there is none, it inserts a hyphen and
	/// newline mid-word. For example, "aaa bbb ccc" with 5 becomes "aaa\nbbb\nccc".
	/// </summary>
	public static string FitIn(this string stringToFit, int fitLength, bool checkForNewlines = false)
	{
		StringBuilder stringBuilder = new StringBuilder(stringToFit);

		int startIndex = 0;
		int length = stringBuilder.Length;
		while (length - startIndex > fitLength)
		{
			bool spaceFound = false;
			int lastSpace = 0;

			// With checkForNewlines, an existing newline in the window is used as the break first,
			// and the space scan is then skipped.
			if(checkForNewlines)
			{
				for (int i = fitLength + startIndex; i > startIndex && !spaceFound; i--)
				{
					if(stringBuilder[i] == '\n')
					{
						spaceFound = true;
						lastSpace = i;
					}
				}
			}

			for (int i = fitLength + startIndex; i > startIndex && !spaceFound; i--)
			{
				if (stringBuilder[i] == ' ')
				{
					spaceFound = true;
					stringBuilder[i] = '\n';
					lastSpace = i;
				}
			}

			if (spaceFound)
			{
				startIndex = lastSpace;
			}
			else
			{
				stringBuilder.Insert(startIndex + fitLength - 1, "-\n");
				length = stringBuilder.Length;

				startIndex += fitLength;
			}
		}

		return stringBuilder.ToString();
	}
}
