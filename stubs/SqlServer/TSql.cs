// Stand-in for SQL Server (TDS server over PostgreSQL) for the back-office application:
// turns the T-SQL that the application sends into PostgreSQL, touching text outside string literals only.
using System.Text;
using System.Text.RegularExpressions;

static class TSql
{
    // convert(varchar, date, style) styles in use, as to_char patterns.
    static readonly Dictionary<string, string> Styles = new()
    {
        ["106"] = "DD Mon YYYY",
        ["113"] = "DD Mon YYYY HH24:MI:SS:MS",
        ["6"] = "DD Mon YY",
    };

    // params maps a parameter name (without @, any case) to its PostgreSQL placeholder number.
    public static string Translate(string sql, IDictionary<string, int> parameters = null)
    {
        var sb = new StringBuilder();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            if (c == '\'' || c == '"')
            {
                int end = EndOfQuoted(sql, i);
                sb.Append(sql, i, end - i);
                i = end;
            }
            else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
            {
                int end = sql.IndexOf('\n', i);
                if (end < 0) end = sql.Length;
                sb.Append(sql, i, end - i);
                i = end;
            }
            else if (c == '[')
            {
                int end = sql.IndexOf(']', i);
                if (end < 0) end = sql.Length;
                string name = sql.Substring(i + 1, Math.Max(0, end - i - 1));
                sb.Append(Regex.IsMatch(name, @"^\w+$") ? name : "\"" + name.Replace("\"", "\"\"") + "\"");
                i = end + 1;
            }
            else if (c == '@' && parameters != null && i + 1 < sql.Length && IsWordChar(sql[i + 1]))
            {
                int end = EndOfWord(sql, i + 1);
                string name = sql.Substring(i + 1, end - i - 1);
                sb.Append(parameters.TryGetValue(name, out int n) ? "$" + n : "@" + name);
                i = end;
            }
            else if (char.IsLetter(c) || c == '_')
            {
                int end = EndOfWord(sql, i);
                string word = sql.Substring(i, end - i);
                int open = SkipSpaces(sql, end);
                bool call = open < sql.Length && sql[open] == '(';
                string lower = word.ToLowerInvariant();
                if (call && lower == "isnull")
                    word = "coalesce";
                else if (call && lower == "getdate")
                {
                    int close = SkipSpaces(sql, open + 1);
                    if (close < sql.Length && sql[close] == ')')
                    {
                        word = "localtimestamp(3)";
                        end = close + 1;
                    }
                }
                else if (call && lower == "convert")
                {
                    var args = Arguments(sql, open, out int close);
                    if (args.Count >= 2)
                    {
                        word = Convert(args, parameters);
                        end = close + 1;
                    }
                }
                sb.Append(word);
                i = end;
            }
            else
            {
                sb.Append(c);
                i++;
            }
        }
        return sb.ToString();
    }

    // convert(type, expr[, style]): a style in use becomes to_char, anything else a cast.
    static string Convert(List<string> args, IDictionary<string, int> parameters)
    {
        string type = Regex.Replace(args[0].Trim().ToLowerInvariant(), @"\s+", "");
        string expr = Translate(args[1], parameters);
        bool text = Regex.IsMatch(type, @"^n?(var)?char\b");
        // Only the styles in Styles become to_char. Any other style, or a style on a non-text
        // type, is dropped and the value is plainly cast, whereas SQL Server formats by every
        // style it defines.
        if (text && args.Count > 2 && Styles.TryGetValue(args[2].Trim(), out string format))
            return "to_char(" + expr + ", '" + format + "')";
        // A varchar or nvarchar with no length becomes unbounded text here, whereas SQL Server's
        // convert gives such a type a length of 30.
        if (type == "varchar" || type == "nvarchar" || type.EndsWith("(max)"))
            type = "text";
        else if (type.StartsWith("nvarchar") || type.StartsWith("nchar"))
            type = type.Substring(1);
        return "cast(" + expr + " as " + type + ")";
    }

    // The top-level comma-separated arguments of the call whose '(' is at open.
    static List<string> Arguments(string sql, int open, out int close)
    {
        var args = new List<string>();
        int depth = 0, start = open + 1;
        for (int i = open; i < sql.Length; i++)
        {
            char c = sql[i];
            if (c == '\'' || c == '"')
                i = EndOfQuoted(sql, i) - 1;
            else if (c == '(')
                depth++;
            else if (c == ')' && --depth == 0)
            {
                args.Add(sql.Substring(start, i - start));
                close = i;
                return args;
            }
            else if (c == ',' && depth == 1)
            {
                args.Add(sql.Substring(start, i - start));
                start = i + 1;
            }
        }
        close = sql.Length;
        return new List<string>();
    }

    static int EndOfQuoted(string sql, int i)
    {
        char q = sql[i];
        for (i++; i < sql.Length; i++)
            if (sql[i] == q)
            {
                if (i + 1 < sql.Length && sql[i + 1] == q) i++;
                else return i + 1;
            }
        return sql.Length;
    }

    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';

    static int EndOfWord(string sql, int i)
    {
        while (i < sql.Length && IsWordChar(sql[i])) i++;
        return i;
    }

    static int SkipSpaces(string sql, int i)
    {
        while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
        return i;
    }
}
