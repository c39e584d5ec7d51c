using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
    internal class HardCodedRepairRv : Command
    {
        public HardCodedRepairRv(
            Interpreter.Parser parser) : base(parser)
        {
        }

        public override object Evaluate()
        {
            Parser.InterlayerInterface.HardCodedRepairRv();
            return true; // Only returns error condition (not error data)
        }

        public override Task<object> EvaluateAsync()
        {
            Parser.InterlayerInterface.HardCodedRepairRv();
            return Task.FromResult<object>(true); // Only returns error condition (not error data)
        }

        /// <summary>
        /// Creates an interface layer "HardCodedRepairRv" function
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        public static Node Create(Interpreter.Parser parser)
        {
            return new Node.Operation.Assign("HardCodedRepairRv",
                new Node.Function("HardCodedRepairRv",
                    new Node.Block(new HardCodedRepairRv(parser))
                ), parser
            );
        }
    }
}
