/*
 * Holds the operator spellings and the full set of token kinds for the uBasic interpreter.
 * Operator maps each operator to its source text. TokenType lists generic kinds (number, newline,
 * end of input), one kind per operator, and one per keyword or punctuation mark.
 */
using System;

namespace Ion.Sdk.Ubasic
{
    internal static class Operator
    {
        public const string Add = "+";
        public const string Subtract = "-";
        public const string Multiply = "*";
        public const string Divide = "/";
        public const string GreaterThan = ">";
        /// <summary>
        /// "&gt;=" and "&lt;=" begin with the same character as "&gt;" and "&lt;", and "==" with
        /// "=", so matching text against these strings must try the two-character forms first.
        /// </summary>
        public const string GreaterOrEqual = ">=";
        public const string LessThan = "<";
        public const string LessOrEqual = "<=";
        public const string Equal = "==";
        public const string NotEqual = "!=";
        public const string Assignment = "=";
        public const string Not = "!";
        public const string Or = "|";
        public const string And = "&";
    }

    /// <summary>
    /// Members take values 0, 1, 2… in declaration order, so inserting one shifts every later value
    /// and breaks anything stored or compared by number.
    /// </summary>
    internal enum TokenType
    {
        Number,
        Newline,
        Operator,
        Eof,
        Unknown,

        Add,
        Subtract,
        Multiply,
        Divide,
        LeftParenthesis,
        RightParenthesis,
        LessThan,
        GreaterThan,
        Equal,
        NotEqual,
        LessOrEqualThan,
        GreaterOrEqualThan,
        Assignment,
        Not,
        Or,
        And,

        String,
        Keyword,
        Print,
        Println,
        Wait,
        End,
        Script,
        While,
        If,
        Else,
        LeftBracket,
        RightBracket,
        Comma,
        Then,
        Def,
        Space,
        Endif,
        Return,
        Goto,
    }
}
