/*
 * Base node for built-in commands, holding the parser they read state from.
 */
namespace Ion.Sdk.Ubasic.Commands
{
    abstract class Command : Node
    {
        protected readonly Interpreter.Parser Parser;

        protected Command(Interpreter.Parser parser)
        {
            Parser = parser;
        }
    }
}
