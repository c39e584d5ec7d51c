using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
	/// <summary>
	/// Signals the Interlayer under the Operation ResultLimitLink to limit the results of the Parser through the interlayer.
	/// </summary>
	class ResultLimitLink : Command
	{
		public ResultLimitLink(Interpreter.Parser parser) : base(parser) { }

		/// <summary>
		/// Passes the caller and its result limit function to the interlayer.
		/// </summary>
		/// <returns>True.</returns>
		public override object Evaluate()
		{
			var caller = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("Y2FsbGVy")));
			var resultLimitFunction = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("cmVzdWx0TGltaXRGdW5jdGlvbg==")));

			Parser.InterlayerInterface.ResultLimitLink(caller, resultLimitFunction);

			return true;
		}

		/// <summary>
		/// Passes the caller and its result limit function to the interlayer, returning a completed task.
		/// </summary>
		/// <returns>True.</returns>
		public override Task<object> EvaluateAsync()
		{
			var caller = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("Y2FsbGVy")));
			var resultLimitFunction = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("cmVzdWx0TGltaXRGdW5jdGlvbg==")));

			Parser.InterlayerInterface.ResultLimitLink(caller, resultLimitFunction);

			return Task.FromResult((object)true);
		}

		public static Node Create(Interpreter.Parser parser)
		{
			return new Node.Operation.Assign(Base64Helper.FromBase64String("UmVzdWx0TGltaXRMaW5r"),
						new Node.Function(Base64Helper.FromBase64String("UmVzdWx0TGltaXRMaW5r"),
							new Node.Block(new ResultLimitLink(parser)),
							(Node.Parameter)Base64Helper.FromBase64String("Y2FsbGVy"),
							(Node.Parameter)Base64Helper.FromBase64String("cmVzdWx0TGltaXRGdW5jdGlvbg==")
						),
						parser
					);
		}
	}
}
