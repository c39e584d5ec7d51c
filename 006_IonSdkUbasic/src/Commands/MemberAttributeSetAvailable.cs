/*
 * Exposes a two-argument script function that reads the values bound to member and value from the
 * parser's symbol table and passes them to the interlayer's MemberAttributeSetAvaliable call, or
 * awaits its async counterpart. Both paths return true once the call completes, so no result from
 * the interlayer reaches the script.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal class MemberAttributeSetAvailable : Command
    {
        public MemberAttributeSetAvailable(Interpreter.Parser parser)
            : base(parser)
        {
        }

        public override object Evaluate()
        {
            // Both casts need string or null values, and any other type throws
            // InvalidCastException before the interlayer is called.
            var member = (string) Parser.SymbolTable.Get("member");
            var value = (string) Parser.SymbolTable.Get("value");
            Parser.InterlayerInterface.MemberAttributeSetAvaliable(member, value);
            return true;
        }

        public override async Task<object> EvaluateAsync()
        {
            var member = (string) Parser.SymbolTable.Get("member");
            var value = (string) Parser.SymbolTable.Get("value");
            await Parser.InterlayerInterface.MemberAttributeSetAvaliableAsync(member, value);
            return true;
        }

        /// <summary>
        /// Creates an interlayer "MemberAttributeSetAvailable" function
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        public static Node Create(Interpreter.Parser parser)
        {
            // The parameter names declared here must match the keys that Evaluate and
            // EvaluateAsync look up.
            return new Node.Operation.Assign("MemberAttributeSetAvailable",
                new Node.Function("MemberAttributeSetAvailable",
                    new Node.Block(new MemberAttributeSetAvailable(parser)),
                    new Node.Parameter("member"),
                    new Node.Parameter("value")
                ), parser
            );
        }
    }
}
