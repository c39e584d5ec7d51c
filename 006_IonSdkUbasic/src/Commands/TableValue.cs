/*
 * Defines a script function "TableValue" whose four arguments (table, column, value1, value2) are
 * handed to the interlayer interface. Evaluate uses the blocking call and EvaluateAsync awaits
 * TableValueAsync. Both read the same bound arguments from the symbol table and return true.
 */
using System;
using System.Threading.Tasks;
using static Ion.Sdk.Ubasic.Interpreter;

namespace Ion.Sdk.Ubasic.Commands
{
    class TableValue : Command
    {
        public TableValue(Parser parser) : base(parser)
        {
        }

        public override object Evaluate()
        {
            string table = (string)Parser.SymbolTable.Get("table");
            string column = (string)Parser.SymbolTable.Get("column");
            string value1 = (string)Parser.SymbolTable.Get("value1");
            string value2 = (string)Parser.SymbolTable.Get("value2");
            Parser.InterlayerInterface.TableValue(table, column, value1, value2);
            return true;
        }

        /// <inheritdoc />
        public override async Task<object> EvaluateAsync()
        {
            // The reads are repeated instead of calling Evaluate so the async path reaches
            // TableValueAsync and not the blocking method. Each direct cast throws if an argument
            // is not a string.
            string table = (string)Parser.SymbolTable.Get("table");
            string column = (string)Parser.SymbolTable.Get("column");
            string value1 = (string)Parser.SymbolTable.Get("value1");
            string value2 = (string)Parser.SymbolTable.Get("value2");
            await Parser.InterlayerInterface.TableValueAsync(table, column, value1, value2);
            return true;
        }

        public static Node Create(Parser parser)
        {
            // These parameter names are the keys Evaluate and EvaluateAsync read back from the
            // symbol table, so renaming one means changing the reads as well.
            return new Node.Operation.Assign(
                "TableValue",
                new Node.Function(
                    "TableValue",
                    new Node.Block(new TableValue(parser)),
                    "table", "column", "value1", "value2"),
                parser);
        }
    }
}
