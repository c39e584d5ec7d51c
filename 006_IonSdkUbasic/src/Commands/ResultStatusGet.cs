/*
 * Registers a one-argument script function that reads its argument as a string and returns
 * whatever the interlayer's ResultStatusGet reports for it, instead of true.
 */
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
	class ResultStatusGet : Command
	{

		public ResultStatusGet(Interpreter.Parser parser) : base(parser) { }

		public override object Evaluate()
		{
			var caller = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("Y2FsbGVy")));

			return Parser.InterlayerInterface.ResultStatusGet(caller);
		}

		public override Task<object> EvaluateAsync()
		{
			var caller = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("Y2FsbGVy")));

			// The interlayer is queried synchronously; its result is boxed to object and wrapped
			// in a completed task.
			return Task.FromResult((object)Parser.InterlayerInterface.ResultStatusGet(caller));
		}

		public static Node Create(Interpreter.Parser parser)
		{
			return new Node.Operation.Assign(Base64Helper.FromBase64String("UmVzdWx0U3RhdHVzR2V0"),
						new Node.Function(Base64Helper.FromBase64String("UmVzdWx0U3RhdHVzR2V0"),
							new Node.Block(new ResultStatusGet(parser)),
							(Node.Parameter)Base64Helper.FromBase64String("Y2FsbGVy")
						),
						parser
					);
		}
	}
}
