/*
 * Exposes a two-argument script function that passes both arguments to the interlayer's MemberSet
 * and returns true. When the function body runs, each argument is read back from the parser's
 * symbol table by its parameter name and cast to string. Create registers the function, and the
 * parameter literals it declares must equal the ones Evaluate reads.
 */
using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
	class MemberSet : Command
	{
		public MemberSet(Interpreter.Parser parser) : base(parser) { }

		public override object Evaluate()
		{
			// A value that is not a string makes this cast throw InvalidCastException.
			var member = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bWVtYmVyTmFtZQ==")));
			var memberValue = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bWVtYmVyVmFsdWU=")));

			Parser.InterlayerInterface.MemberSet(member, memberValue);

			return true;
		}

		public async override Task<object> EvaluateAsync()
		{
			var member = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bWVtYmVyTmFtZQ==")));
			var memberValue = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bWVtYmVyVmFsdWU=")));

			await (Parser.InterlayerInterface.MemberSetAsync(member, memberValue));

			return true;
		}

		public static Node Create(Interpreter.Parser parser)
		{
			return new Node.Operation.Assign(Base64Helper.FromBase64String("TWVtYmVyQ3JlYXRl"),
						new Node.Function(Base64Helper.FromBase64String("TWVtYmVyQ3JlYXRl"),
							new Node.Block(new MemberSet(parser)),
							(Node.Parameter)Base64Helper.FromBase64String("bWVtYmVyTmFtZQ=="), //0
							(Node.Parameter)Base64Helper.FromBase64String("bWVtYmVyVmFsdWU=") //1
						),
						parser
					);
		}
	}
}
