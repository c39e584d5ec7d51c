/*
 * Exposes a script-callable Divide function that reads three string arguments from the parser's
 * symbol table and forwards them to the interlayer interface, either synchronously or by awaiting
 * its async variant. Create builds the node tree that declares the function and its parameters.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal class Divide : Command
    {
        public Divide(Interpreter.Parser parser)
            : base(parser)
        {
        }

        public override object Evaluate()
        {
            // Each cast needs the bound value to be a string or null, and any other type throws
            // InvalidCastException.
            var d = (string) Parser.SymbolTable.Get("denominator");
            var r = (string) Parser.SymbolTable.Get("result");
            var n = (string) Parser.SymbolTable.Get("numerator");
            // The interlayer takes result, numerator, denominator, an order unlike the declared
            // parameters, so values are matched by name.
            Parser.InterlayerInterface.Divide(r, n, d);
            return true; // Only returns error condition (not error data)
        }

        public override async Task<object> EvaluateAsync()
        {
            var d = (string) Parser.SymbolTable.Get("denominator");
            var r = (string) Parser.SymbolTable.Get("result");
            var n = (string) Parser.SymbolTable.Get("numerator");
            await Parser.InterlayerInterface.DivideAsync(r, n, d);
            return true; // Only returns error condition (not error data)
        }

        /// <summary>
        /// Creates an interface layer "Divide" function
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        public static Node Create(Interpreter.Parser parser)
        {
            // The parameter names declared here are the symbol-table keys that Evaluate and
            // EvaluateAsync read.
            return new Node.Operation.Assign("Divide",
                new Node.Function("Divide",
                    new Node.Block(new Divide(parser)),
                    new Node.Parameter("numerator"), new Node.Parameter("denominator"), new Node.Parameter("result")
                ), parser
            );
        }
    }
}
