/*
 * Turns uBASIC source text into a tree of Node objects and runs it. Load splits the text into
 * tokens and can trace them. It then hands them to a Parser, which wraps them in a TokenList
 * cursor. A StatementGenerator shares that cursor and the parser's symbol table and builds
 * statements by recursive descent, which the parser gathers into a Node.Program before declaring
 * the built-in command nodes on it. Run and RunAsync evaluate the last loaded program, so Load or
 * LoadFromFile must come first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using Ion.Sdk.Ubasic.Commands;
using Ion.Sdk.Ubasic.Properties;

namespace Ion.Sdk.Ubasic
{
   internal class Interpreter
   {
      /// <summary>
      /// Handed to each Parser that Load creates, which exposes it as InterlayerInterface.
      /// </summary>
      private readonly BasicInterlayer basicInterlayer;

      /// <summary>
      /// Root of the last loaded script; null until Load succeeds and replaced by every later Load.
      /// </summary>
      private Node program;

      /// <summary>
      /// When true, Load traces every token before parsing starts.
      /// </summary>
      public bool DebugMode { get; set; }

      public Interpreter(BasicInterlayer basicInterlayer)
      {
         this.basicInterlayer = basicInterlayer;
      }

      public void Load(string programSource)
      {
         var tokenizer = new Tokenizer(programSource);
         // The tokens are gathered into one list, which the debug dump and the parser then both
         // read.
         var tokens    = new List<Token>(tokenizer.ReadAll());

         if (DebugMode) this.DebugDumpTokens(tokens);

         var parser = new Parser(tokens, this.basicInterlayer);
         // The built-in command nodes are built against this same parser and declared on the
         // program only after the whole script has been parsed.
         this.program = parser.Program(this.CreateInlineFunctions(parser));
      }

      public void LoadFromFile(string programFilePath)
      {
         // A missing file fails here with its path in the exception, before any read is attempted.
         if (File.Exists(programFilePath) == false)
            throw new FileNotFoundException("File does not exist.", programFilePath);

         // The script is always decoded as UTF-8.
         var programText = File.ReadAllText(programFilePath, Encoding.UTF8);
         this.Load(programText);
      }

      public Task<object> RunAsync()
      {
         // Nothing is loaded yet: this throws rather than returning a null task.
         if (this.program == null)
            throw new InvalidOperationException("A uBASIC script must be loaded before it can be run.");

         var p = this.program;
         if (p == null)
            return null;

         // Hands back the program's own evaluation task without awaiting or wrapping it.
         return p.EvaluateAsync();
      }

      public object Run()
      {
         if (this.program == null)
            throw new InvalidOperationException("A uBASIC script must be loaded before it can be run.");

         var p = this.program;
         if (p == null)
            return null;

         // Synchronous counterpart of RunAsync, returning whatever the program evaluates to.
         return p.Evaluate();
      }

      /// <summary>
      /// Builds a new list of built-in command nodes on each call, each created against the given
      /// parser.
      /// </summary>
      private IEnumerable<Node> CreateInlineFunctions(Parser parser)
      {
         var lst = new List<Node>
         {
            Print.Create(parser),
            PrintLine.Create(parser),
            SizeOf.Create(parser),
            SetAvailable.Create(parser),
            SetNotAvailable.Create(parser),
            MemberAttributeSetAvailable.Create(parser),
            MemberAttributeSetNotAvailable.Create(parser),
            Instrument.Create(parser),
            Fid.Create(parser),
            Compare.Create(parser),
            ComparePercent.Create(parser),
            ComparePercentLoHi.Create(parser),
            MemberSet.Create(parser),
            HardCodedRepairRv.Create(parser),
            Divide.Create(parser),
            CalculateSum.Create(parser),
            Multiply.Create(parser),
            GlobalStatusSet.Create(parser),
            ResultStatusGet.Create(parser),
            ResultStatusSet.Create(parser),
            ResultLimitLink.Create(parser),
            ResultLimitUnlink.Create(parser),
            TableValue.Create(parser)
         };
         return lst;
      }

      private void DebugDumpTokens(IEnumerable<Token> tokens)
      {
         // One trace line per token, formatted from resource strings.
         foreach (var token in tokens)
            Trace.TraceInformation(string.Format(Resources.Interpreter_DebugDumpTokens_Token, Resources.Interpreter_DebugDumpTokens_Prefix, Resources.Interpreter_DebugDumpTokens_Separator, token));
      }

      /// <summary>
      /// Thrown by StatementGenerator.Generate when the current token begins no statement form it
      /// recognises.
      /// </summary>
      public class UnknownLanguageConstructException : Exception
      {
         public UnknownLanguageConstructException(string message) : base(message)
         {
         }
      } // End of class "UnknownLanguageConstructException" in namespace "Ion.Sdk.Ubasic".

      /// <summary>
      /// Cursor over the tokens: setting Position refreshes Current and Next, and reading past the
      /// end yields Token.Eof instead of throwing.
      /// </summary>
      private class TokenList : List<Token>
      {
         /// <summary>
         /// May grow past Count; SetTokens maps any such position to Token.Eof.
         /// </summary>
         private int position;
         /// <summary>
         /// Current and Next are kept in step only by the Position setter, so move the cursor
         /// through Position rather than by writing these fields.
         /// </summary>
         internal Token Current;
         internal Token Next;

         public int Position
         {
            get
            {
               return this.position;
            }
            set
            {
               this.position = value;
               this.SetTokens();
            }
         }

         /// <summary>
         ///    Initializes a new instance of the <see cref="TokenList" /> class that contains
         ///    elements copied from the specified collection.
         /// </summary>
         /// <param name="collection">
         ///    The collection whose elements are copied to the new list.
         /// </param>
         public TokenList(IEnumerable<Token> collection)
            : base(collection)
         {
            // Going through the property fills Current and Next; for an empty list both become
            // Token.Eof.
            this.Position = 0;
         }

         public Token EatToken(TokenType? expected = null)
         {
            var token = this.Current;
            // A mismatch only traces a warning and the token is still consumed; for example,
            // expecting Then while a Keyword is current logs the warning and eats the Keyword.
            if (expected != null && token.Type != expected)
               Trace.TraceWarning(string.Format(Resources.TokenList_EatToken_Token, Resources.TokenList_EatToken_was_expected, expected, token.Type));

            // Advances even at the end, where Current simply stays Token.Eof.
            this.Position++;
            return token;
         }

         public bool MatchAndEat(TokenType type)
         {
            // The cursor moves only on a match, so callers can probe for optional tokens.
            if (this.Current.Type != type) return false;
            this.Position++;
            return true;
         }

         private void SetTokens()
         {
            // With Count 3, position 2 gives Current = this[2] and Next = Eof; position 3 gives
            // Eof for both.
            this.Current = this.position < this.Count ? this[this.position] : Token.Eof;
            var nextPos = this.position + 1;
            this.Next = nextPos >= this.Count ? Token.Eof : this[nextPos];
         }
      } // End of class "TokenList" in namespace "Ion.Sdk.Ubasic".

      /// <summary>
      /// Recursive-descent statement builder; binding from loosest to tightest is Or, And, Not and
      /// comparisons, + and -, * and / with unary minus, then Factor.
      /// </summary>
      private class StatementGenerator
      {
         private readonly TokenList    tokens;
         private readonly ISymbolTable symbolTable;

         public StatementGenerator(TokenList tokens, ISymbolTable symbolTable)
         {
            if (tokens == null)
               throw new ArgumentNullException("tokens");

            if (symbolTable == null)
               throw new ArgumentNullException("symbolTable");

            this.tokens      = tokens;
            this.symbolTable = symbolTable;
         }

         /// <summary>
         /// Picks a statement form from Current and, where needed, Next; at Eof it returns null
         /// without consuming anything.
         /// </summary>
         public Node Generate()
         {
            Node result = null;

            // A name directly followed by '=' is a plain assignment.
            if (this.tokens.Current.Type == TokenType.Keyword && this.tokens.Next.Type == TokenType.Assignment)
               result = this.GenerateAssignment();
            else if (this.tokens.Current.Type == TokenType.Keyword && this.tokens.Next.Type == TokenType.LeftBracket)
            {
               // The line number is taken before the name token is eaten, so the node reports
               // where the statement starts.
               var lineNumber = this.tokens.Current.LineNumber;
               var array      = new Node.Variable(this.tokens.EatToken(TokenType.Keyword).Text, this.symbolTable);
               // Expression(LeftBracket) eats '[' before parsing the index, and
               // Expression(Assignment) below eats '=' before the value; for a[i+1] = 5 the index
               // is i+1 and the value 5.
               var position   = this.Expression(TokenType.LeftBracket);
               this.tokens.EatToken(TokenType.RightBracket);
               var value = this.Expression(TokenType.Assignment);

               return new Node.ArrayUpdate(array, position, value)
               {
                  LineNumber = lineNumber
               };
            }
            else if (this.tokens.Current.Type == TokenType.While)
            {
               // Expression(While) eats the While token itself before parsing the condition.
               var condition = this.Expression(TokenType.While);
               var block     = this.Block();
               // block can't process the 'End' token (bad for this interpreter!)
               this.tokens.MatchAndEat(TokenType.End);
               return new Node.While(condition, block);
            }
            else if (this.tokens.Current.Type == TokenType.If || this.tokens.Current.Type == TokenType.Else || this.tokens.Current.Type == TokenType.Then)
            {
               var booleanExpression = this.Expression(TokenType.If);
               this.tokens.EatToken(TokenType.Then);

               // The if-block stops at Else or Endif, and also at End or Eof through Block's own
               // rule.
               var ifBlock = this.Block(TokenType.Else, TokenType.Endif);

               Node elseBlock = null;
               if (this.tokens.MatchAndEat(TokenType.Else)) elseBlock = this.Block(TokenType.Endif);

               // Endif is eaten unconditionally; if another token is current, that token is
               // consumed after a warning.
               this.tokens.EatToken(TokenType.Endif);
               result = new Node.If(booleanExpression, ifBlock, elseBlock);
            }
            else if (this.tokens.Current.Type == TokenType.Def && this.tokens.Next.Type == TokenType.Keyword)
               result = this.GenerateFunctionDefinition();
            else if (this.tokens.Current.Type == TokenType.Keyword && this.tokens.Next.Type == TokenType.LeftParenthesis)
               result = this.GenerateFunctionCall();
            else if (this.tokens.Current.Type != TokenType.Eof)
               throw new UnknownLanguageConstructException(string.Format(Resources.Interpreter_GenerateStatements_DetailText, Resources.Interpreter_GenerateStatements_Message, this.tokens.Current.LineNumber, this.tokens.Current.Type, this.tokens.Current.Text));

            return result;
         }

         private Node GenerateFunctionCall()
         {
            // The callee is wrapped as a Variable so the call resolves its target through the
            // symbol table.
            var callName = new Node.Variable(this.tokens.EatToken(TokenType.Keyword).Text, this.symbolTable);

            var parameters = new List<Node.Parameter>();
            this.tokens.EatToken(TokenType.LeftParenthesis);
            // An empty "()" gives a call with zero parameters.
            if (this.tokens.MatchAndEat(TokenType.RightParenthesis) == false)
            {
               var parameterValue = this.Expression();
               // If the first expression yields nothing, no parameters are added, but the closing
               // parenthesis is still eaten.
               if (parameterValue != null)
               {
                  parameters.Add(new Node.Parameter(parameterValue));
                  while (this.tokens.MatchAndEat(TokenType.Comma))
                     parameters.Add(new Node.Parameter(this.Expression()));
               }
               this.tokens.EatToken(TokenType.RightParenthesis);
            }

            var call = new Node.Operation.Call(callName, parameters, this.symbolTable);
            return call;
         }

         /// <summary>
         /// Parses DEF name(a, b) ... RETURN into an assignment of a Function node to that name, so
         /// functions live in the same symbol table as variables.
         /// </summary>
         private Node GenerateFunctionDefinition()
         {
            string name;
            List<Node.Parameter> parameters;
            Node body;

            this.tokens.EatToken(TokenType.Def);
            name = this.tokens.EatToken(TokenType.Keyword).Text;
            parameters = new List<Node.Parameter>();
            // The parameter list is read only when '(' is present and not directly followed by
            // ')'; both parentheses are optional.
            if (this.tokens.MatchAndEat(TokenType.LeftParenthesis) && this.tokens.Current.Type != TokenType.RightParenthesis)
            {
               // Each name is added as a string, which converts implicitly to Node.Parameter.
               parameters.Add(this.tokens.EatToken(TokenType.Keyword).Text);
               while (this.tokens.MatchAndEat(TokenType.Comma))
                  parameters.Add(this.tokens.EatToken(TokenType.Keyword).Text);
            }
            this.tokens.MatchAndEat(TokenType.RightParenthesis);

            // The body runs until Return, End or Eof; Return is then eaten if present, End and Eof
            // are left for the caller.
            body = this.Block(TokenType.Return);

            this.tokens.MatchAndEat(TokenType.Return);

            var f = new Node.Function(name, body, parameters);
            return new Node.Operation.Assign(name, f, this.symbolTable);
         }

         /// <summary>
         /// Besides the given terminators, End and Eof always stop a block; none of them is
         /// consumed here.
         /// </summary>
         private Node Block(params TokenType[] blockTerminators)
         {
            var terminators = new HashSet<TokenType>(blockTerminators);

            var statements = new List<Node>();
            while (this.tokens.Current.Type != TokenType.End && this.tokens.Current.Type != TokenType.Eof && terminators.Contains(this.tokens.Current.Type) == false)
               statements.Add(this.Generate());

            return new Node.Block(statements);
         }

         /// <summary>
         /// Entry point for any expression; an optional prefix token is eaten first.
         /// </summary>
         private Node Expression(TokenType? prefix = null)
         {
            return this.BooleanExpression(prefix);
         }

         private Node BooleanExpression(TokenType? prefix = null)
         {
            if (prefix != null)
               this.tokens.EatToken(prefix.Value);

            var left = this.BooleanTerm();
            while (TokenTypeExtensions.IsLogicalOperator(this.tokens.Current.Type))
            {
               // Only Or is combined at this level; And binds tighter through BooleanTerm, so a or
               // b and c becomes a or (b and c).
               if (this.tokens.MatchAndEat(TokenType.Or))
                  left = new Node.Operation.Binary(TokenType.Or, left, this.BooleanTerm());
            }

            return left;
         }

         /// <summary>
         /// Left-associative: a - b + c becomes Add(Subtract(a, b), c).
         /// </summary>
         private Node ArithmeticExpression()
         {
            var left = this.Term();
            while (this.tokens.Current.Type == TokenType.Add || this.tokens.Current.Type == TokenType.Subtract)
            {
               var op    = this.tokens.Current.Type;
               // Term(op) eats the operator itself before parsing the right operand.
               var right = this.Term(op);
               left = new Node.Operation.Binary(op, left, right);
            }

            return left;
         }

         public Node GenerateAssignment()
         {
            Node value;

            var name = this.tokens.EatToken(TokenType.Keyword).Text;
            this.tokens.EatToken(TokenType.Assignment);
            // A '[' after '=' starts an array literal instead of an expression.
            if (this.tokens.Current.Type == TokenType.LeftBracket)
            {
               var arrayValues = new List<Node>();
               this.tokens.EatToken(TokenType.LeftBracket);
               if (this.tokens.Current.Type != TokenType.RightBracket)
               {
                  arrayValues.Add(this.Expression());
                  // Eof also ends the loop, so an unclosed literal stops at the end of the input.
                  while (this.tokens.Current.Type != TokenType.RightBracket && this.tokens.Current.Type != TokenType.Eof)
                     arrayValues.Add(this.Expression(TokenType.Comma));
               }

               this.tokens.EatToken(TokenType.RightBracket);
               // An empty [] gives a Node.Array with no elements.
               value = new Node.Array(arrayValues);
            }
            else
               value = this.Expression();

            return new Node.Operation.Assign(name, value, this.symbolTable);
         }

         /// <summary>
         /// Returns null without consuming anything when the current token is none of the accepted
         /// forms.
         /// </summary>
         private Node Factor(TokenType? prefix = null)
         {
            if (prefix != null)
               this.tokens.EatToken(prefix.Value);

            Node result = null;
            if (this.tokens.MatchAndEat(TokenType.LeftParenthesis))
            {
               result = this.Expression();
               this.tokens.EatToken(TokenType.RightParenthesis);
            }
            else if (this.tokens.Current.Type == TokenType.Number)
               result = new Node.Number(int.Parse(this.tokens.EatToken().Text));
            else if (this.tokens.Current.Type == TokenType.String)
               result = new Node.Text(this.tokens.EatToken().Text);
            else if (this.tokens.Current.Type == TokenType.Keyword)
               result = this.Variable();

            return result;
         }

         private Node Term(TokenType? prefix = null)
         {
            if (prefix != null)
               this.tokens.EatToken(prefix.Value);

            // Unary minus applies to a single Factor, so -a * b parses as (-a) * b.
            var left = this.tokens.Current.Type == TokenType.Subtract
               ? new Node.Operation.Negative(this.Factor(TokenType.Subtract)) // Intentional use of Factor(), rather than Term()
               : this.Factor();
            while (this.tokens.Current.Type == TokenType.Multiply || this.tokens.Current.Type == TokenType.Divide)
            {
               var op    = this.tokens.Current.Type;
               // Left-associative: a / b * c becomes Multiply(Divide(a, b), c).
               var right = this.Factor(op);
               left = new Node.Operation.Binary(op, left, right);
            }

            return left;
         }

         private Node Variable()
         {
            Node result = null;
            // A name followed by '(' is a function call; otherwise it is a variable, or a list
            // lookup when '[' follows.
            if (this.tokens.Next.Type != TokenType.LeftParenthesis)
            {
               var variable = new Node.Variable(this.tokens.EatToken(TokenType.Keyword).Text, this.symbolTable);
               if (this.tokens.MatchAndEat(TokenType.LeftBracket))
               {
                  var index = this.Expression();
                  this.tokens.EatToken(TokenType.RightBracket);
                  result = new Node.Operation.GetListItem(variable, index);
               }
               else
                  result = variable;
            }
            else
               result = this.GenerateFunctionCall();

            return result;
         }

         private Node BooleanFactor()
         {
            // Not recurses into a whole BooleanFactor, so not a = b becomes Negate(a = b) and not
            // not x becomes Negate(Negate(x)).
            if (this.tokens.MatchAndEat(TokenType.Not))
               return new Node.Operation.Negate(this.BooleanFactor());

            var left = this.ArithmeticExpression();
            var op   = TokenType.Unknown;
            switch (this.tokens.Current.Type)
            {
               case TokenType.Equal:
               case TokenType.NotEqual:
               case TokenType.GreaterThan:
               case TokenType.LessThan:
               case TokenType.GreaterOrEqualThan:
               case TokenType.LessOrEqualThan:
                  op = this.tokens.Current.Type;
                  break;
            }

            // At most one comparison is taken per factor; a further comparison operator is left
            // for the caller.
            if (op != TokenType.Unknown)
            {
               this.tokens.EatToken();
               left = new Node.Operation.Binary(op, left, this.ArithmeticExpression());
            }

            return left;
         }

         private Node BooleanTerm()
         {
            var left = this.BooleanFactor();
            // And chains are left-associative: a and b and c becomes And(And(a, b), c).
            while (this.tokens.MatchAndEat(TokenType.And))
               left = new Node.Operation.Binary(TokenType.And, left, this.BooleanFactor());

            return left;
         }
      } // End of class "StatementGenerator" in namespace "Ion.Sdk.Ubasic".

      /// <summary>
      /// Acts as its own symbol table: one current dictionary plus a stack of saved copies for Push
      /// and Pop.
      /// </summary>
      internal class Parser : ISymbolTable
      {
         private readonly TokenList          tokens;
         private readonly StatementGenerator statementGenerator;

         /// <summary>
         /// Holds copies saved by Push; Pop on an empty stack throws InvalidOperationException.
         /// </summary>
         private readonly Stack<Dictionary<string, object>> symbolsStack = new Stack<Dictionary<string, object>>();

         private Dictionary<string, object> symbolTable = new Dictionary<string, object>();

         public BasicInterlayer InterlayerInterface { get; }

         internal ISymbolTable SymbolTable
         {
            get
            {
               return this;
            }
         }

         public Parser(IEnumerable<Token> tokens, BasicInterlayer interlayer)
         {
            if (tokens == null)
               throw new ArgumentNullException("tokens");

            if (interlayer == null)
               throw new ArgumentNullException("interlayer");

            this.InterlayerInterface = interlayer;

            this.tokens             = new TokenList(tokens);
            this.statementGenerator = new StatementGenerator(this.tokens, this);
         }

         public Node Program(IEnumerable<Node> inlines)
         {
            // A leading Script token is optional.
            this.tokens.MatchAndEat(TokenType.Script);
            var program = this.CreateProgram();
            // Built-in commands are declared on the finished program, after all script statements
            // are parsed.
            program.Declare(inlines);

            return program;
         }

         void ISymbolTable.Set(string symbol, object value)
         {
            // Setting an existing symbol overwrites it without error.
            this.symbolTable[symbol] = value;
         }

         object ISymbolTable.Get(string symbol)
         {
            // Null and empty names both raise ArgumentNullException; an unknown name raises
            // ArgumentException.
            if (string.IsNullOrEmpty(symbol))
               throw new ArgumentNullException("symbol");
            if (this.symbolTable.ContainsKey(symbol) == false)
               throw new ArgumentException("Symbol " + symbol + " is undefined.");

            return this.symbolTable[symbol];
         }

         void ISymbolTable.Push()
         {
            // Saves a full copy, so the inner scope starts with every outer symbol and any change
            // made before Pop is discarded.
            this.symbolsStack.Push(new Dictionary<string, object>(this.symbolTable));
         }

         void ISymbolTable.Pop()
         {
            this.symbolTable = this.symbolsStack.Pop();
         }

         void ISymbolTable.Reset()
         {
            // Clears only the current dictionary; copies already saved on the stack stay intact.
            this.symbolTable.Clear();
         }

         private Node.Program CreateProgram()
         {
            var program = new List<Node>();
            // An empty token stream yields a program with no statements.
            if (this.tokens.MatchAndEat(TokenType.Eof) == false)
            {
               // Stops only when an End is eaten and Eof follows it; an End in mid-script is
               // swallowed, so "x = 1 End y = 2 End" parses both assignments.
               while (this.tokens.MatchAndEat(TokenType.End) == false || this.tokens.Current.Type != TokenType.Eof)
               {
                  program.Add(this.statementGenerator.Generate());
                  // Reaching Eof without a final End also ends parsing.
                  if (this.tokens.Current.Type == TokenType.Eof)
                     break;
               }
            }

            return new Node.Program(program.ToArray(), this.SymbolTable);
         }
      } // End of class "Parser" in namespace "Ion.Sdk.Ubasic".
   } // End of class "Interpreter" in namespace "Ion.Sdk.Ubasic".
} // End of namespace "Ion.Sdk.Ubasic"
