/*
 * Exposes a parameterless script function Instrument whose value is the interlayer interface's
 * InstrumentId result. EvaluateAsync wraps the synchronous call's value in a completed task
 * instead of awaiting anything.
 */
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
    internal class Instrument : Command
    {
        public Instrument(Interpreter.Parser parser)
            : base(parser)
        {
        }

        public override object Evaluate()
        {
            return Parser.InterlayerInterface.InstrumentId();
        }

        public override Task<object> EvaluateAsync()
        {
            return Task.FromResult<object>(Parser.InterlayerInterface.InstrumentId());
        }

        /// <summary>
        /// Creates an interface layer "Instrument" function
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        public static Node Create(Interpreter.Parser parser)
        {
            // The function declares no parameters, so neither evaluate path reads from the symbol
            // table.
            return new Node.Operation.Assign("Instrument",
                new Node.Function("Instrument", new Node.Block(new Instrument(parser))), parser
            );
        }
    }
}
