/*
 * Registers a script function named "SetNotAvailable" taking one argument, element. Create wraps
 * the command in a function body and assigns it under that name. Evaluating reads the bound
 * argument from the symbol table, passes it to the interlayer interface and returns true.
 */
using static Ion.Sdk.Ubasic.Interpreter;
using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
    class SetNotAvailable : Command
    {
        public SetNotAvailable(Parser parser) : base(parser)
        {
        }

        public override object Evaluate()
        {
            // The argument is cast directly, so a non-string value throws InvalidCastException,
            // while an absent one arrives as null.
            String name = (string)Parser.SymbolTable.Get("element");
            Parser.InterlayerInterface.SetNotAvailable(name);
            return true;
        }

        /// <inheritdoc />
        public override Task<object> EvaluateAsync()
        {
            return Task.FromResult(this.Evaluate());
        }

        public static Node Create(Parser parser)
        {
            return new Node.Operation.Assign(
                "SetNotAvailable",
                new Node.Function(
                    "SetNotAvailable",
                    new Node.Block(new SetNotAvailable(parser)),
                    "element"),
                parser.SymbolTable);
        }
    }
}
