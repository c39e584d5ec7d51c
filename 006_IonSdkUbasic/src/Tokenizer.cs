/*
 * Splits script source text into a flat list of tokens. Tokenizer holds the source, the read
 * position and the current line. ReadAll repeatedly offers the character at that position to a
 * fixed sequence of nested readers, each a singleton that either consumes text and returns a token
 * or returns null. Whitespace, comments and semicolons are consumed without producing tokens. If a
 * full pass of the readers leaves the position unchanged, ReadAll throws. Line numbers are counted
 * only by the whitespace reader and are stamped on each token when it is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Ion.Sdk.Ubasic
{
    /// <summary>
    /// Holds a named value. A null or empty name throws ArgumentNullException, so every Parameter
    /// has a non-empty name.
    /// </summary>
    class Parameter
    {
        public string Name { get; }
        public object Value { get; }

        public Parameter(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            Name = name;
            Value = value;
        }
    }

    class Token
    {
        /// <summary>
        /// Shared end-of-input token with empty text and line number 9999.
        /// </summary>
        public static readonly Token Eof = new Token(string.Empty, TokenType.Eof, 9999);

        public readonly string Text;
        public readonly TokenType Type;
        public readonly int LineNumber;


        public Token(string text, TokenType type, int lineNumber)
        {
            Text = text;
            Type = type;
            LineNumber = lineNumber;
        }

        public override string ToString()
        {
            return $"Type: {Type}: Text: {Text}";
        }
    }

    class Tokenizer
    {
        /// <summary>
        /// The source with one newline appended; every reader indexes into this string.
        /// </summary>
        private readonly string sourceCode;

        public int Position
        {
            get { return position; }
        }
        public int MaxPosition
        {
            get { return maxPosition; }
        }

        private int position;
        /// <summary>
        /// Index of the appended final newline. ReadAll stops once the position reaches it, so that
        /// character is never tokenized.
        /// </summary>
        private int maxPosition;

        public int Line
        {
            get { return line; }
        }


        private int line = 1;

        public Tokenizer(string sourceCodeArg)
        {
            if (sourceCodeArg == null)
            {
                throw new ArgumentNullException(nameof(sourceCodeArg));
            }

            // Appending a newline guarantees the last real character is followed by another
            // character. This lets readers that look one character ahead (Operator checking for
            // '=', and Number and Keyword scanning to the end of a word) finish a trailing word or
            // number without running past the string. For example, "x" becomes "x\n" with
            // maxPosition 1.
            sourceCode = sourceCodeArg + "\n"; // the readers stop one character short of the end
            maxPosition = sourceCode.Length - 1;
        }

        /// <summary>
        /// Resets position and line, so each call tokenizes from the start. Trace of "a=1", stored
        /// as "a=1\n" with maxPosition 3: Keyword reads "a" as Keyword and moves to 1, and Operator
        /// reads "=" as Assignment and moves to 2. Number then reads "1" and stops at the newline
        /// at 3. The loop ends because 3 is not below maxPosition, giving three tokens.
        /// </summary>
        public IEnumerable<Token> ReadAll()
        {
            position = 0;
            line = 1;
            var tokens = new List<Token>();

            while (position < maxPosition)
            {
                var startPosition = position;
                // The order of the readers matters. Keyword runs before Operator so that words
                // such as "or" and "and" are read whole. WhiteSpace runs again after each token so
                // the next reader starts on a non-space character. Several tokens can be read in
                // one pass.
                var token = WhiteSpace.Read(this);
                token = Keyword.Read(this);
                if (token != null)
                {
                    tokens.Add(token);
                    token = WhiteSpace.Read(this);
                }
                token = Operator.Read(this);
                if (token != null)
                {
                    tokens.Add(token);
                    token = WhiteSpace.Read(this);
                }
                token = Parenthesis.Read(this);
                if (token != null)
                {
                    tokens.Add(token);
                    token = WhiteSpace.Read(this);
                }
                token = Text.Read(this);
                if (token != null)
                {
                    tokens.Add(token);
                    token = WhiteSpace.Read(this);
                }
                token = Number.Read(this);
                if (token != null)
                {
                    tokens.Add(token);
                }
                token = Comma.Read(this);
                if (token != null)
                {
                    tokens.Add(token);
                }
                token = Comment.Read(this);
                token = SemiColon.Read(this);

                // No reader advanced, so the character at the position matches no construct; the
                // error message names the line and that character.
                if (startPosition == position)
                {
                    throw new Interpreter.UnknownLanguageConstructException(string.Format(Properties.Resources.Interpreter_GenerateStatements_DetailText, Properties.Resources.Interpreter_GenerateStatements_Message, line, TokenType.Unknown, sourceCode[position]));
                }
            }

            return tokens;
        }

        /// <summary>
        /// Base of the readers. Each subclass keeps one static instance and exposes a static Read
        /// that forwards to ReadFrom. ReadFrom looks at the character at tokenizer.position, moves
        /// the position past whatever it consumed, and returns a token or null.
        /// </summary>
        internal abstract class TextParser
        {
            protected static class Constants
            {
                public const char NewLine = '\n';
                public const char QuotationMark = '"';
                public const char CommentMark = '#';
            }

            protected TextParser()
            {

            }

            protected abstract Token ReadFrom(Tokenizer tokenizer);
        }

        internal class WhiteSpace : TextParser
        {
            private static readonly WhiteSpace Instance = new WhiteSpace();

            /// <summary>
            /// Skips whitespace and adds each newline to the line count; it returns null in every
            /// case. It stops at maxPosition instead of stepping past the end, and the appended
            /// newline is counted when it is reached.
            /// </summary>
            protected override Token ReadFrom(Tokenizer tokenizer)
            {
                var position = tokenizer.position;
                var ch = tokenizer.sourceCode[position];

                while (char.IsWhiteSpace(ch))
                {
                    if (ch == Constants.NewLine)
                    {
                        tokenizer.line++;
                    }

                    if (position == tokenizer.maxPosition)
                    {
                        break;
                    }

                    ch = tokenizer.sourceCode[++position];
                }

                tokenizer.position = position;

                return null;
            }

            public static Token Read(Tokenizer tokenizer)
            {
                return Instance.ReadFrom(tokenizer);
            }
        }

        internal class Keyword : TextParser
        {
            /// <summary>
            /// Case-sensitive table from words to token types. Words not listed fall back to the
            /// operator table and then to TokenType.Keyword, which covers identifiers.
            /// </summary>
            private static readonly Dictionary<string, TokenType> TokenTypesByKeyword = new Dictionary<string, TokenType>
            {
                { "f", TokenType.Script },
                { "die", TokenType.End },
                { "while", TokenType.While },
                { "if", TokenType.If },
                { "end", TokenType.Endif },
                { "than", TokenType.Then },
                { "otherwise", TokenType.Else },
                { "back", TokenType.Return },
                { "i", TokenType.Def },
                { "jump", TokenType.Goto },
                { "leap", TokenType.Goto }
            };

            private static readonly Keyword Instance = new Keyword();

            /// <summary>
            /// Reads a word that starts with a letter and continues with letters, digits or
            /// underscores. The word ends at the first other character, whose index becomes the new
            /// position. For example, "while x" yields "while" as While with the position at 5, and
            /// "count_2", found in neither table, becomes a Keyword token. A lone ':' becomes a Def
            /// token.
            /// </summary>
            protected override Token ReadFrom(Tokenizer tokenizer)
            {
                var startPosition = tokenizer.position;
                var ch = tokenizer.sourceCode[startPosition];
                Token t = null;

                if (char.IsLetter(ch))
                {
                    var sb = new StringBuilder();
                    sb.Append(ch);
                    while (startPosition < tokenizer.maxPosition)
                    {
                        ch = tokenizer.sourceCode[++startPosition];

                        if (char.IsLetter(ch) || char.IsDigit(ch) || ch == '_')
                        {
                            sb.Append(ch);
                            // At maxPosition the loop must not read further, so the word is
                            // finished with the character just appended.
                            if (startPosition < tokenizer.maxPosition)
                            {
                                continue;
                            }
                        }

                        var type = TokenTypesByKeyword.ContainsKey(sb.ToString()) ? TokenTypesByKeyword[sb.ToString()]
                            : Operator.TokenTypesByOperators.TryGetValue(sb.ToString(), out var operatorType) ? operatorType : TokenType.Keyword;
                        t = new Token(sb.ToString(), type, tokenizer.line);
                        tokenizer.position = startPosition;
                        break;
                    }
                }
                else if (ch == ':')
                {
                    t = new Token(':'.ToString(), TokenType.Def, tokenizer.line);
                    tokenizer.position++;
                }

                return t;
            }

            public static Token Read(Tokenizer tokenizer)
            {
                return Instance.ReadFrom(tokenizer);
            }
        }

        internal class Operator : TextParser
        {
            /// <summary>
            /// Keyword also consults this table, so letter operators such as "or" and "and" are
            /// recognised there. Operator itself only tests one- and two-character strings starting
            /// at the current character, so word operators reach the token list only through
            /// Keyword.
            /// </summary>
            internal static readonly Dictionary<string, TokenType> TokenTypesByOperators = new Dictionary<string, TokenType>
            {
                { "+", TokenType.Add },
                { "-", TokenType.Subtract },
                { "*", TokenType.Multiply },
                { "/", TokenType.Divide },
                { ">", TokenType.GreaterThan },
                { ">=", TokenType.GreaterOrEqualThan },
                { "<", TokenType.LessThan },
                { "<=", TokenType.LessOrEqualThan },
                { "==", TokenType.Equal },
                { "!=", TokenType.NotEqual },
                { "=", TokenType.Assignment },
                { "!", TokenType.Not },
                { "or", TokenType.Or },
                { "and", TokenType.And },
            };

            private static readonly Operator Instance = new Operator();

            /// <summary>
            /// Tries a two-character operator first, only when the next character is '=' and the
            /// pair is in the table, as with "&gt;=" or "!=". Otherwise a single listed character
            /// is taken. For example, "&lt;=5" gives "&lt;=" and moves two places, while "=&lt;"
            /// gives "=" and leaves '&lt;' for the next pass. For anything else it returns null and
            /// leaves the position unchanged.
            /// </summary>
            protected override Token ReadFrom(Tokenizer tokenizer)
            {
                var position = tokenizer.position;
                var sb = new StringBuilder();
                sb.Append(tokenizer.sourceCode[position]);
                Token t = null;
                var tokenType = TokenType.Unknown;

                if (position < tokenizer.maxPosition
                    && tokenizer.sourceCode[position + 1] == '='
                    && TokenTypesByOperators.ContainsKey(string.Format("{0}{1}", sb, tokenizer.sourceCode[position + 1])))
                {
                    sb.Append(tokenizer.sourceCode[++position]);
                    tokenType = TokenTypesByOperators[sb.ToString()];
                    position++;
                }
                else if (TokenTypesByOperators.ContainsKey(sb.ToString()))
                {
                    tokenType = TokenTypesByOperators[sb.ToString()];
                    position++;
                }

                if (tokenType != TokenType.Unknown)
                {
                    tokenizer.position = position;
                    t = new Token(sb.ToString(), tokenType, tokenizer.line);
                }

                return t;
            }

            public static Token Read(Tokenizer tokenizer)
            {
                return Instance.ReadFrom(tokenizer);
            }
        }

        internal class Number : TextParser
        {
            private static readonly Number instance = new Number();

            /// <summary>
            /// Reads a run of decimal digits with no sign or decimal point, so "12.5" yields "12"
            /// and the '.' then matches no reader. A digit run followed directly by a letter, as in
            /// "3a", returns null without moving, so ReadAll ends in the unknown-construct error.
            /// </summary>
            protected override Token ReadFrom(Tokenizer tokenizer)
            {
                var startPosition = tokenizer.position;
                var ch = tokenizer.sourceCode[startPosition];
                Token t = null;

                if (char.IsDigit(ch))
                {
                    var sb = new StringBuilder();
                    sb.Append(ch);
                    while (startPosition < tokenizer.maxPosition)
                    {
                        ch = tokenizer.sourceCode[++startPosition];
                        if (!char.IsDigit(ch))
                        {
                            if (char.IsLetter(ch))
                            {
                                return null;
                            }
                            break;
                        }
                        sb.Append(ch);
                    }

                    // This check always passes, since the first digit was appended before the
                    // loop.
                    if (sb.Length > 0)
                    {
                        t = new Token(sb.ToString(), TokenType.Number, tokenizer.line);
                    }
                    tokenizer.position = startPosition;
                }

                return t;
            }

            public static Token Read(Tokenizer tokenizer)
            {
                return instance.ReadFrom(tokenizer);
            }
        }

        internal class Text : TextParser
        {
            private static readonly Text Instance = new Text();

            /// <summary>
            /// Reads a double-quoted string. The quotes are dropped and there is no escape, so a
            /// string cannot contain '"'. The position ends just past the closing quote. A string
            /// with no closing quote runs to the end and includes the appended newline. Newlines
            /// inside a string do not advance the line count.
            /// </summary>
            protected override Token ReadFrom(Tokenizer tokenizer)
            {
                var startPosition = tokenizer.position;
                var ch = tokenizer.sourceCode[startPosition];
                Token t = null;

                if (ch == Text.Constants.QuotationMark)
                {
                    var sb = new StringBuilder();
                    while (startPosition < tokenizer.maxPosition)
                    {
                        ch = tokenizer.sourceCode[++startPosition];
                        if (ch == Constants.QuotationMark)
                        {
                            if (startPosition < tokenizer.maxPosition)
                            {
                                startPosition++;
                            }
                            break;
                        }

                        sb.Append(ch);
                    }

                    tokenizer.position = startPosition;
                    t = new Token(sb.ToString(), TokenType.String, tokenizer.line);
                }

                return t;
            }

            public static Token Read(Tokenizer tokenizer)
            {
                return Instance.ReadFrom(tokenizer);
            }
        }

        internal class Comment : TextParser
        {
            private static readonly Comment Instance = new Comment();

            /// <summary>
            /// Skips from '#' up to, but not including, the next newline, leaving that newline for
            /// WhiteSpace to count; it returns no token.
            /// </summary>
            protected override Token ReadFrom(Tokenizer tokenizer)
            {
                var position = tokenizer.position;
                if (tokenizer.sourceCode[position] == Constants.CommentMark)
                {
                    while (position < tokenizer.maxPosition)
                    {
                        if (tokenizer.sourceCode[++position] == Constants.NewLine)
                        {
                            break;
                        }
                    }
                    tokenizer.position = position;
                }

                return null;
            }

            public static Token Read(Tokenizer tokenizer)
            {
                return Instance.ReadFrom(tokenizer);
            }
        }

        internal class Parenthesis : TextParser
        {
            /// <summary>
            /// Maps the four bracket characters to token types; each match consumes exactly one
            /// character.
            /// </summary>
            private readonly Dictionary<char, TokenType> parenthasisTokenTypes = new Dictionary<char, TokenType>
            {
                { '(', TokenType.LeftParenthesis },
                { ')', TokenType.RightParenthesis },
                { '[', TokenType.LeftBracket },
                { ']', TokenType.RightBracket }
            };

            private static readonly Parenthesis Instance = new Parenthesis();

            protected override Token ReadFrom(Tokenizer tokenizer)
            {
                var ch = tokenizer.sourceCode[tokenizer.position];
                if (parenthasisTokenTypes.ContainsKey(ch))
                {
                    tokenizer.position++;
                    return new Token(ch.ToString(), parenthasisTokenTypes[ch], tokenizer.line);
                }

                return null;
            }

            public static Token Read(Tokenizer tokenizer)
            {
                return Instance.ReadFrom(tokenizer);
            }
        }

        internal class Comma : TextParser
        {
            private static readonly Comma Instance = new Comma();

            protected override Token ReadFrom(Tokenizer tokenizer)
            {
                if (tokenizer.sourceCode[tokenizer.position] == ',')
                {
                    // A comma is never at maxPosition, because the appended newline occupies that
                    // slot, so this branch consumes the comma in practice.
                    if (tokenizer.position < tokenizer.maxPosition)
                    {
                        tokenizer.position++;
                    }

                    return new Token(','.ToString(), TokenType.Comma, tokenizer.line);
                }

                return null;
            }

            public static Token Read(Tokenizer tokenizer)
            {
                return Instance.ReadFrom(tokenizer);
            }
        }

        internal class SemiColon : TextParser
        {
            private static readonly SemiColon Instance = new SemiColon();

            /// <summary>
            /// Skips a run of semicolons without emitting a token, so they act only as separators.
            /// </summary>
            protected override Token ReadFrom(Tokenizer tokenizer)
            {
                var position = tokenizer.position;
                var ch = tokenizer.sourceCode[position];

                while (ch == ';')
                {
                    if (position == tokenizer.maxPosition)
                    {
                        break;
                    }

                    ch = tokenizer.sourceCode[++position];
                }

                tokenizer.position = position;

                return null;
            }

            public static Token Read(Tokenizer tokenizer)
            {
                return Instance.ReadFrom(tokenizer);
            }
        }
    }

    static class TokenTypeExtensions
    {
        /// <summary>
        /// True only for Or and And.
        /// </summary>
        public static bool IsLogicalOperator(this TokenType tokenType)
        {
            return tokenType == TokenType.Or || tokenType == TokenType.And;
        }
    }
}
