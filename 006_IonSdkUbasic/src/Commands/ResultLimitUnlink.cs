/*
 * Registers a two-argument script function that reads both arguments from the symbol table as
 * strings and passes them to the interlayer's ResultLimitUnLink, returning true. EvaluateAsync
 * does the same work synchronously and wraps true in an already completed task, so no asynchronous
 * interlayer call is made.
 */
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
	class ResultLimitUnlink : Command
	{
		public ResultLimitUnlink(Interpreter.Parser parser) : base(parser) { }

		public override object Evaluate()
		{
			var scopeCallerFifo = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("c2NvcGVDYWxsZXJGaWZv")));
			var limiterDispatcher = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bGltaXRlckRpc3BhdGNoZXI=")));

			// The two values reach the interlayer in the same order their parameters are declared
			// in Create.
			Parser.InterlayerInterface.ResultLimitUnLink(scopeCallerFifo, limiterDispatcher);

			return true;
		}

		public override Task<object> EvaluateAsync()
		{
			var scopeCallerFifo = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("c2NvcGVDYWxsZXJGaWZv")));
			var limiterDispatcher = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bGltaXRlckRpc3BhdGNoZXI=")));

			Parser.InterlayerInterface.ResultLimitUnLink(scopeCallerFifo, limiterDispatcher);

			return Task.FromResult((object)true);
		}

		public static Node Create(Interpreter.Parser parser)
		{
			// One literal names both the assignment target and the function, and the parameter
			// literals must match those Evaluate reads.
			return new Node.Operation.Assign(Base64Helper.FromBase64String("UmVzdWx0TGltaXRVbmxpbms="),
						new Node.Function(Base64Helper.FromBase64String("UmVzdWx0TGltaXRVbmxpbms="),
							new Node.Block( new ResultLimitUnlink(parser) ),
							(Node.Parameter)Base64Helper.FromBase64String("c2NvcGVDYWxsZXJGaWZv"),
							(Node.Parameter)Base64Helper.FromBase64String("bGltaXRlckRpc3BhdGNoZXI=")
						),
						parser
					);
		}
	}
}
