/*
 * Parses CSV text into a column-major table. The first line gives column headers, the first cell
 * of each later line gives that row's key, and each other cell is stored under
 * values[columnHeader][rowKey]. The constructor either parses the text through Init and
 * Deserialize, or, when given an id seen before, shares the table parsed earlier through a static
 * cache. SplitCSVLine breaks each line into cells, handling quoted cells and backslash escapes;
 * PrepassString first rewrites doubled quotes as backslash escapes, and Fix cleans each cell. The
 * lookup methods then read values by column, by row or across all columns.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class CSV
{
	/// <summary>
	/// Static cache of parsed tables by id, shared by every CSV instance for the life of the
	/// program; entries are never removed here.
	/// </summary>
	private static Dictionary<string, CSV> CSVTable = new Dictionary<string, CSV>();

    public string baseText
    {
        get;
        protected set;
    }

    public CSV(string inputText, string id = "")
    {
		// With no id the text is parsed every time and nothing is cached.
		if(string.IsNullOrEmpty(id))
		{
			Init (inputText);
		}
		else if(CSVTable.ContainsKey(id))
		{
			Console.WriteLine ("Using saved table for ID: " + id);
			// A cached id wins and inputText is ignored; the values dictionary object is shared
			// with the cached instance, so a change made through one is seen by the other.
			baseText = CSVTable[id].baseText;
			values = CSVTable[id].values;
		}
        else
        {
            Init(inputText);
            CSVTable.Add(id, this);
        }
    }

    public CSV()
    {
        // values stays null until Deserialize is called, so the lookup methods need that call
        // first.
        baseText = string.Empty;
    }

    private void Init(string text)
    {
        baseText = text;
        Deserialize(baseText);
    }

    protected Dictionary<string, Dictionary<string, string>> values;

    public Dictionary<string, Dictionary<string, string>>.KeyCollection GetKeys()
    {
        return values.Keys;
    }

    public Dictionary<string, string> GetDictionary(string key)
    {
        // Returns null rather than throwing for an unknown column header.
        if (values.ContainsKey(key))
            return values[key];

        return null;
    }

    /// <summary>
    /// Gets the first value.key collection in the dictionary.  Use this if all keys
    /// in this table are sequential.
    /// </summary>
    public virtual Dictionary<string, string>.KeyCollection GetRowKeys()
    {
        // Returns the row keys of the first column, in enumeration order, that holds any rows, and
        // null when none does. The column under the first header gets no rows of its own from
        // Deserialize, so this loop passes over it.
        Dictionary<string, Dictionary<string, string>>.ValueCollection.Enumerator itr = values.Values.GetEnumerator();

        while (itr.MoveNext())
        {
            if (itr.Current.Keys.Count > 0)
            {
                return itr.Current.Keys;
            }
        }

        return null;
    }

    public List<string> GetRowData(string rowID)
    {
        // Collects the cell for rowID from every column that has it, in the dictionary's
        // enumeration order; columns without that row add nothing, so list positions need not
        // match header positions.
        List<string> retVal = new List<string>();
        Dictionary<string, Dictionary<string, string>>.Enumerator itr = values.GetEnumerator();

        while (itr.MoveNext())
        {
            if (itr.Current.Value.ContainsKey(rowID))
            {
                retVal.Add(itr.Current.Value[rowID]);
            }
        }

        return retVal;
    }

    public virtual void Deserialize(object input)
    {
        // input must be a string; the cast throws for any other type.
        string text = (string)input;

        using (StringReader reader = new StringReader(text))
        {
            string headerText = reader.ReadLine();
            string[] headers = SplitCSVLine(headerText);

            // Every call replaces values, dropping whatever an earlier call parsed.
            values = new Dictionary<string, Dictionary<string, string>>();
            for (int i = 0; i != headers.Length; ++i)
            {
                string header = headers[i];
                // Empty headers get no column, and their cells are skipped below; a repeated
                // header only warns and keeps its first column.
                if (!string.IsNullOrEmpty(header))
                {
                    if (values.ContainsKey(header))
                    {
                        Console.WriteLine("[WARN]\nHeader already exists in the CSV: " + header);
                    }
                    else
                    {
                        values.Add(header, new Dictionary<string, string>());
                    }
                }
            }

            // Each remaining line is a row; lines whose first cell is empty, blank lines included,
            // are skipped.
            while ((headerText = reader.ReadLine()) != null)
            {
                string[] split = SplitCSVLine(headerText);
                string rowHeader = split[0];
                if (string.IsNullOrEmpty(rowHeader))
                {
                    continue;
                }

                // Cells past the header count, or missing from a short row, are ignored. Example:
                // headers id,name,hp and row goblin,Gob,5 give values["name"]["goblin"] = "Gob"
                // and values["hp"]["goblin"] = "5".
                for (int j = 1; j < headers.Length && j < split.Length; ++j)
                {
                    if (string.IsNullOrEmpty(headers[j]))
                    {
                        continue;
                    }

                    split[j] = split[j];

                    Dictionary<string, string> headerValue = values[headers[j]];
                    // A repeated row key warns and stops reading the rest of that row, so the
                    // earlier row with that key keeps its values.
                    if (headerValue.ContainsKey(rowHeader))
                    {
                        Console.WriteLine("[WARN]\nKey already exists in the header.  " + rowHeader);
                        break;
                    }

                    values[headers[j]].Add(rowHeader, split[j]);
                }
            }
        }
    }

    public string Fix(string input)
    {
        // Null or empty cells become the empty string.
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }

        // The two-character text backslash-n and backslash-t become a newline and a tab. Every
        // other backslash is then dropped, which removes the escape marks SplitCSVLine left in
        // place, and surrounding whitespace is trimmed.
        input = input.Replace("\\n", "\n");
        input = input.Replace("\\t", "\t");
        input = input.Replace("\\", string.Empty);

        return input.Trim();
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Finished parsing CSV table.  Result: ");

        foreach (KeyValuePair<string, Dictionary<string, string>> kvp in values)
        {
            foreach (KeyValuePair<string, string> pair in kvp.Value)
            {
                sb.AppendLine(string.Format("{0}: {1} -> {2}", kvp.Key, pair.Key, pair.Value));
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Splits one line on commas outside quotes. A quoted cell starts after its opening quote and
    /// ends at the next unescaped quote, and the character right after the closing quote is skipped
    /// as its separator. A backslash makes the next character be passed over, so an escaped comma
    /// or quote stays inside the cell. Example: a,"b,c",d gives a, then b,c, then d.
    /// </summary>
    public virtual string[] SplitCSVLine(string input)
    {
        List<string> ret = new List<string>(16);
        bool inString = false;
        bool escaped = false;
        int cur = 0;
        // The rewrite runs only when two quotes appear side by side.
        if (input.Contains("\"\""))
        {
            input = PrepassString(input);
        }

        for (int i = 0; i < input.Length; ++i)
        {
            if (escaped)
            {
                escaped = false;
                continue;
            }

            switch (input[i])
            {
                case ',':
                    if (!inString)
                    {
                        // Ends an unquoted cell at this comma.
                        ret.Add(Fix(input.Substring(cur, i - cur)));
                        cur = i + 1;
                    }
                    break;
                case '"':
                    if (inString)
                    {
                        inString = false;

                        ret.Add(Fix(input.Substring(cur, i - cur)));
                        // Skips the character after the closing quote, taken to be the comma.
                        ++i;
                        cur = i + 1;
                    }
                    else
                    {
                        inString = true;
                        // The opening quote is assumed to sit at the start of the cell, so moving
                        // cur past it leaves only the quoted contents.
                        ++cur;
                    }
                    break;
                case '\\':
                    escaped = true;
                    break;
            }
        }

        // Adds the last cell, which has no comma after it; a trailing comma leaves cur equal to
        // the length and adds an empty cell.
        if (cur <= input.Length)
            ret.Add(Fix(input.Substring(cur, input.Length - cur)));

        return ret.ToArray();
    }

    /// <summary>
    /// Rewrites CSV-style doubled quotes as backslash-escaped quotes, which SplitCSVLine and Fix
    /// understand. Inside a quoted cell, a pair of quotes becomes an escaped quote, and three
    /// quotes become an escaped quote followed by the closing quote; outside, three quotes become
    /// an opening quote followed by an escaped quote. Example: "say ""hi""" becomes "say \"hi\""
    /// and finally reads as say "hi".
    /// </summary>
    private string PrepassString(string input)
    {
        StringBuilder sb = new StringBuilder();
        bool inString = false;
        for (int i = 0; i < input.Length; ++i)
        {
            switch (input[i])
            {
                case '"':
                    if (inString)
                    {
                        // The lookahead needs two more characters, so a quote in the last two
                        // positions is copied unchanged.
                        if (i < input.Length - 2)
                        {
                            if (input[i + 1] == '"' && input[i + 2] == '"')
                            {
                                sb.Append("\\\"\"");
                                inString = false;
                                i += 2;
                            }
                            else if (input[i + 1] == '"')
                            {
                                sb.Append("\\\"");
                                i += 1;
                            }
                            else
                            {
                                inString = false;
                                sb.Append(input[i]);
                            }
                        }
                        else
                        {
                            sb.Append(input[i]);
                        }
                    }
                    else
                    {
                        if (i < input.Length - 2)
                        {
                            if (input[i + 1] == '"' && input[i + 2] == '"')
                            {
                                sb.Append("\"\\\"");
                                inString = true;
                                i += 2;
                            }
                            else if (input[i + 1] == '"')
                            {
                                sb.Append("\\\"");
                                i += 1;
                            }
                            else
                            {
                                inString = true;
                                sb.Append(input[i]);
                            }
                        }
                        else
                        {
                            sb.Append(input[i]);
                        }
                    }
                    break;
                default:
                    sb.Append(input[i]);
                    break;
            }
        }
        return sb.ToString();
    }
}
