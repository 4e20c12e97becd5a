// Stand-in for NGUI's ByteReader and BetterList<T> (NGUI replacement): CSV reading over UTF-8 text.
using System.Collections.Generic;

/// <summary>Growable list with a public size field, as NGUI's BetterList.</summary>
public class BetterList<T>
{
	public T[] buffer = new T[0];
	public int size;

	public T this[int i] { get { return buffer[i]; } }

	public void Add(T item)
	{
		if (size == buffer.Length)
			System.Array.Resize(ref buffer, size == 0 ? 8 : size * 2);
		buffer[size++] = item;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i)
			yield return buffer[i];
	}
}

/// <summary>Reads lines and CSV rows from UTF-8 bytes (a leading byte-order mark is skipped).</summary>
public class ByteReader
{
	readonly string mText;
	int mPos;

	public ByteReader(byte[] bytes)
	{
		mText = bytes != null ? System.Text.Encoding.UTF8.GetString(bytes) : "";
		if (mText.Length > 0 && mText[0] == '\uFEFF')
			mPos = 1;
	}

	public bool canRead { get { return mPos < mText.Length; } }

	/// <summary>Next line without its line break; null at the end.</summary>
	public string ReadLine()
	{
		if (!canRead)
			return null;
		int end = mText.IndexOf('\n', mPos);
		if (end < 0)
			end = mText.Length;
		string line = mText.Substring(mPos, end - mPos);
		mPos = end + 1;
		return line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line;
	}

	/// <summary>
	/// Cells of the next non-empty CSV line; null at the end. Cells are split on commas; a quoted
	/// cell may hold commas, line breaks and "" (a quote). A literal \n in the text becomes a line break.
	/// </summary>
	public BetterList<string> ReadCSV()
	{
		string line;
		do
		{
			line = ReadLine();
			if (line == null)
				return null;
		} while (line.Length == 0);

		BetterList<string> cells = new BetterList<string>();
		System.Text.StringBuilder cell = new System.Text.StringBuilder();
		bool quoted = false;
		for (int i = 0; ; ++i)
		{
			if (i >= line.Length)
			{
				if (!quoted)
					break;
				string next = ReadLine();
				if (next == null)
					break;
				cell.Append('\n');
				line = next;
				i = -1;
				continue;
			}
			char c = line[i];
			if (quoted)
			{
				if (c != '"')
					cell.Append(c);
				else if (i + 1 < line.Length && line[i + 1] == '"')
					cell.Append(line[++i]);
				else
					quoted = false;
			}
			else if (c == '"' && cell.Length == 0)
				quoted = true;
			else if (c == ',')
			{
				cells.Add(cell.ToString().Replace("\\n", "\n"));
				cell.Length = 0;
			}
			else
				cell.Append(c);
		}
		cells.Add(cell.ToString().Replace("\\n", "\n"));
		return cells;
	}
}
