using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
	/// <summary>
	/// A subroutine to ask to set a program as available.
	/// </summary>
	class SetAvailable : Command
	{
		public SetAvailable(Interpreter.Parser parser) : base(parser) { }

		/// <summary>
		/// Evaluates the promoted program to the object, and then calls the interlayer to ask to set it to be available.
		/// </summary>
		/// <returns>True.</returns>
		public override object Evaluate()
		{
			var program = Parser.SymbolTable.Get(Base64Helper.FromBase64String("cHJvZ3JhbQ=="));
			Parser.InterlayerInterface.SetAvailable((string)program);

			return true;
		}

		/// <summary>
		/// Evaluates the same way, returning a completed task.
		/// </summary>
		/// <returns>True.</returns>
		public override Task<object> EvaluateAsync()
		{
			var program = Parser.SymbolTable.Get(Base64Helper.FromBase64String("cHJvZ3JhbQ=="));
			Parser.InterlayerInterface.SetAvailable((string)program);

			return Task.FromResult((object)true);
		}

		public static Node Create(Interpreter.Parser parser)
		{
			return new Node.Operation.Assign(Base64Helper.FromBase64String("U2V0QXZhaWxhYmxl"),
						new Node.Function(Base64Helper.FromBase64String("U2V0QXZhaWxhYmxl"),
							new Node.Block(new SetAvailable(parser)),
							(Node.Parameter)Base64Helper.FromBase64String("cHJvZ3JhbQ==")
						),
						parser
					   );
		}
	}
}
