using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
    internal class GlobalStatusSet : Command
    {
        public GlobalStatusSet(
            Interpreter.Parser parser) : base(parser)
        {
        }

        public override object Evaluate()
        {
            var status = (int?) Parser.SymbolTable.Get("status")!;
            Parser.InterlayerInterface.GlobalStatusSet(status.Value);
            return true; // Only returns error condition (not error data)
        }

        public override Task<object> EvaluateAsync()
        {
            var status = (int?) Parser.SymbolTable.Get("status")!;
            Parser.InterlayerInterface.GlobalStatusSet(status.Value);
            return Task.FromResult<object>(true); // Only returns error condition (not error data)
        }

        /// <summary>
        /// Creates an interface layer "GlobalStatusSet" function
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        public static Node Create(Interpreter.Parser parser)
        {
            return new Node.Operation.Assign("GlobalStatusSet",
                new Node.Function("GlobalStatusSet",
                    new Node.Block(new GlobalStatusSet(parser)),
                    new Node.Parameter("status")
                ), parser
            );
        }
    }
}
