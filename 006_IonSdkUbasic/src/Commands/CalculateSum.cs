/*
 * Binds a script-callable function to an interlayer sum request: Create assigns a function node to
 * the sum identifier, and that node's body block holds only this command. Evaluating the command
 * reads the three parameters from the symbol table and forwards them.
 */
using System.Threading.Tasks;
using static Ion.Sdk.Ubasic.Node;
using static Ion.Sdk.Interlayer.Function;
using static Ion.Sdk.Ubasic.Interpreter;

namespace Ion.Sdk.Ubasic.Commands
{
    class CalculateSum : Command
    {
        public CalculateSum(Parser parser) : base(parser)
        {
        }

        public override async Task<object> EvaluateAsync()
        {
            // Values are looked up by parameter name, so they must already be bound when the block
            // runs; a non-string value makes the cast throw.
            var result = (string)Parser.SymbolTable.Get(Name.Result);
            var entry1 = (string)Parser.SymbolTable.Get(Name.Entry1);
            var entry2 = (string)Parser.SymbolTable.Get(Name.Entry2);
            // Result is passed first, although it is declared last among the parameters.
            await Parser.InterlayerInterface.CalculateSumAsync(result, entry1, entry2);
            return true;
        }

        public override object Evaluate()
        {
            var entry1 = (string)Parser.SymbolTable.Get(Name.Entry1);
            var entry2 = (string)Parser.SymbolTable.Get(Name.Entry2);
            var result = (string)Parser.SymbolTable.Get(Name.Result);
            Parser.InterlayerInterface.CalculateSum(result, entry1, entry2);
            return true;
        }

        public static Node Create(Parser parser)
        {
            // The parameter array's order, Entry1, Entry2, Result, is the order the function
            // declares.
            return new Node.Operation.Assign(Name.CalculateSumIdentifier, new Node.Function(Name.CalculateSumIdentifier, new Node.Block(new Node[] { new CalculateSum(parser) }), new Node.Parameter[] { (Node.Parameter)Name.Entry1, (Node.Parameter)Name.Entry2, (Node.Parameter)Name.Result }), parser);
        }
    }
}
