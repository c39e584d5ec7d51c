/*
 * Exposes a parameterless script function Fid whose value is whatever the interlayer interface's
 * FunctionId returns. EvaluateAsync calls the same synchronous method and wraps its value in a
 * completed task, and Create wraps the command in an Assign node under the name Fid.
 */
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
    internal class Fid : Command
    {
        public Fid(Interpreter.Parser parser)
            : base(parser)
        {
        }

        public override object Evaluate()
        {
            return Parser.InterlayerInterface.FunctionId();
        }

        public override Task<object> EvaluateAsync()
        {
            return Task.FromResult<object>(Parser.InterlayerInterface.FunctionId());
        }

        /// <summary>
        /// Creates an interface layer "Fid" function
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        public static Node Create(Interpreter.Parser parser)
        {
            return new Node.Operation.Assign("Fid",
                new Node.Function("Fid", new Node.Block(new Fid(parser))), parser
            );
        }
    }
}
