/*
 * Exposes a two-argument script function that reads the values bound to member and value from the
 * parser's symbol table and hands them to the interlayer's MemberAttributeSetNotAvaliable call, or
 * awaits its async counterpart. Both paths return true after the call completes, so the script
 * receives no interlayer result.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal class MemberAttributeSetNotAvailable : Command
    {
        public MemberAttributeSetNotAvailable(
            Interpreter.Parser parser) : base(parser)
        {
        }

        public override object Evaluate()
        {
            // Both casts need string or null values, and any other type throws
            // InvalidCastException before the interlayer is reached.
            var member = (string) Parser.SymbolTable.Get("member");
            var value = (string) Parser.SymbolTable.Get("value");
            Parser.InterlayerInterface.MemberAttributeSetNotAvaliable(member, value);
            return true;
        }

        public override async Task<object> EvaluateAsync()
        {
            var member = (string) Parser.SymbolTable.Get("member");
            var value = (string) Parser.SymbolTable.Get("value");
            await Parser.InterlayerInterface.MemberAttributeSetNotAvaliableAsync(member, value);
            return true;
        }

        /// <summary>
        /// Creates an interface layer "MemberAttributeSetNotAvailable" function
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        public static Node Create(Interpreter.Parser parser)
        {
            // The parameter names declared here are the symbol-table keys that both evaluate paths
            // read.
            return new Node.Operation.Assign("MemberAttributeSetNotAvailable",
                new Node.Function("MemberAttributeSetNotAvailable",
                    new Node.Block(new MemberAttributeSetNotAvailable(parser)),
                    new Node.Parameter("member"),
                    new Node.Parameter("value")
                ), parser
            );
        }
    }
}
