using System;
using System.Collections.Generic;
using System.Text;
using Agilent.Velmevio.AppFW.Remote.Exceptions;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// Parses one ARSL command line:
    ///   Name?                      query of a property
    ///   Name                       call of a method without parameters
    ///   Name value[,value...]      set of a property, or call of a method
    /// Names hold letters, digits, '_' and '.'. A value in double quotes may hold commas and
    /// spaces ("" stands for one quote). Text from the comment indicator on, outside quotes, is
    /// ignored; a blank or comment-only line has no command.
    /// </summary>
    public class ArslParser
    {
        private static string sCommentIndicator = "#";

        private string mCommand = string.Empty;
        private bool mIsQuery;
        private readonly List<string> mParameters = new List<string>();

        /// <summary>
        /// The text that starts a comment.
        /// </summary>
        public static string CommentIndicator
        {
            get { return sCommentIndicator; }
            set { sCommentIndicator = value; }
        }

        /// <summary>The command name (empty for a blank or comment-only line).</summary>
        public string Command { get { return mCommand; } }

        /// <summary>True for "Name?".</summary>
        public bool IsQuery { get { return mIsQuery; } }

        /// <summary>The values after the name, unquoted.</summary>
        public IList<string> Parameters { get { return mParameters; } }

        /// <summary>
        /// Parses the line. A malformed line throws ArslCommandException.
        /// </summary>
        public void Parse(string commandLine)
        {
            mCommand = string.Empty;
            mIsQuery = false;
            mParameters.Clear();

            string line = commandLine == null ? string.Empty : commandLine.Trim();
            int pos = 0;
            while (pos < line.Length && (char.IsLetterOrDigit(line[pos]) || line[pos] == '_' || line[pos] == '.'))
            {
                pos++;
            }
            string name = line.Substring(0, pos);
            string rest = mStripComment(line.Substring(pos)).Trim();

            if (name.Length == 0)
            {
                if (rest.Length == 0) return;
                throw new ArslCommandException("Malformed command line: '" + commandLine + "'. A command must start with its name.");
            }
            if (char.IsDigit(name[0]))
            {
                throw new ArslCommandException("Malformed command line: '" + commandLine + "'. '" + name + "' is not a command name.");
            }
            mCommand = name;

            if (rest.StartsWith("?"))
            {
                mIsQuery = true;
                if (rest.Length > 1)
                {
                    throw new ArslCommandException("Malformed command line: '" + commandLine + "'. A query takes no values.");
                }
                return;
            }
            if (rest.Length == 0) return;
            if (pos < line.Length && !char.IsWhiteSpace(line[pos]))
            {
                throw new ArslCommandException("Malformed command line: '" + commandLine + "'. The name must be followed by a space or '?'.");
            }
            mParseValues(rest, commandLine);
        }

        /// <summary>
        /// The text before the comment indicator, ignoring indicators inside quotes.
        /// </summary>
        private static string mStripComment(string text)
        {
            if (string.IsNullOrEmpty(sCommentIndicator)) return text;
            bool inQuotes = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '"') inQuotes = !inQuotes;
                else if (!inQuotes && string.CompareOrdinal(text, i, sCommentIndicator, 0, sCommentIndicator.Length) == 0) return text.Substring(0, i);
            }
            return text;
        }

        private void mParseValues(string text, string commandLine)
        {
            StringBuilder value = new StringBuilder();
            bool quoted = false;
            int i = 0;
            while (i <= text.Length)
            {
                if (i == text.Length || text[i] == ',')
                {
                    mParameters.Add(quoted ? value.ToString() : value.ToString().Trim());
                    value.Length = 0;
                    quoted = false;
                    i++;
                    continue;
                }
                if (text[i] == '"' && value.ToString().Trim().Length == 0)
                {
                    // A quoted value runs to the closing quote; only spaces may follow it.
                    int close = i + 1;
                    value.Length = 0;
                    while (true)
                    {
                        if (close >= text.Length)
                        {
                            throw new ArslCommandException("Malformed command line: '" + commandLine + "'. A quoted value is not closed.");
                        }
                        if (text[close] == '"')
                        {
                            if (close + 1 < text.Length && text[close + 1] == '"')
                            {
                                value.Append('"');
                                close += 2;
                                continue;
                            }
                            break;
                        }
                        value.Append(text[close]);
                        close++;
                    }
                    i = close + 1;
                    while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                    if (i < text.Length && text[i] != ',')
                    {
                        throw new ArslCommandException("Malformed command line: '" + commandLine + "'. Text follows a quoted value.");
                    }
                    quoted = true;
                    continue;
                }
                value.Append(text[i]);
                i++;
            }
        }
    }
}
