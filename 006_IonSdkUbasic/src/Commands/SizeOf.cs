/*
 * Defines a script function "SizeOf" with one parameter, list, whose call returns the number of
 * elements in the bound argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using static Ion.Sdk.Ubasic.Interpreter;

namespace Ion.Sdk.Ubasic.Commands
{
    class SizeOf : Command
    {
        public SizeOf(Parser parser) : base(parser)
        {
        }

        public override object Evaluate()
        {
            var list = Parser.SymbolTable.Get("list") as System.Collections.IList;
            // An argument that is not an IList, including one that is absent (Get then returns
            // null), yields 0 rather than an error; a string argument also gives 0.
            if (list == null)
                return 0;
            return list.Count;
        }

        /// <inheritdoc />
        public override Task<object> EvaluateAsync()
        {
            return Task.FromResult(this.Evaluate());
        }

        public static Node Create(Parser parser)
        {
            return new Node.Operation.Assign(
                "SizeOf",
                new Node.Function(
                    "SizeOf",
                    new Node.Block(new SizeOf(parser)),
                    "list"),
                parser);
        }
    }
}
