using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
	/// <summary>
	/// Notifies the interlayer of the result status of a caller.
	/// </summary>
	class ResultStatusSet : Command
	{
		public ResultStatusSet(Interpreter.Parser parser) : base(parser) { }

		/// <summary>
		/// Reads the caller and its result, then passes them to the interlayer.
		/// </summary>
		/// <returns>True result on execution.</returns>
		public override object Evaluate()
		{
			var caller = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("Y2FsbGVy")));
			var result = (int?)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("cmVzdWx0")));

			Parser.InterlayerInterface.ResultStatusSet(caller, result.Value);
			return true;
		}

		/// <summary>
		/// Calls the non-Async method, Task-form result
		/// </summary>
		/// <returns></returns>
		public override Task<object> EvaluateAsync()
		{
			return Task.FromResult(Evaluate());
		}

		public static Node Create(Interpreter.Parser parser)

		{
			return new Node.Operation.Assign(Base64Helper.FromBase64String("UmVzdWx0U3RhdHVzU2V0"),
						new Node.Function(Base64Helper.FromBase64String("UmVzdWx0U3RhdHVzU2V0"),
							new Node.Block(new ResultStatusSet(parser)),
							(Node.Parameter)Base64Helper.FromBase64String("Y2FsbGVy"),
							(Node.Parameter)Base64Helper.FromBase64String("cmVzdWx0")
						),
						parser
					);
		}
	}
}
