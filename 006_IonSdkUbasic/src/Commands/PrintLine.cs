using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
	/// <summary>
	/// Requests the printing of the value promoted to PrintLine to the screen, followed by a new line.
	/// </summary>
	class PrintLine : Command
	{
		public PrintLine(Interpreter.Parser parser) : base(parser) { }

		/// <summary>
		/// Requests the printing of the value promoted to PrintLine to the screen, followed by a new line.
		/// </summary>
		/// <returns>True.</returns>
		public override object Evaluate()
		{
			var value = Parser.SymbolTable.Get(Base64Helper.FromBase64String("dmFsdWU="));
			Parser.InterlayerInterface.PrintLine(value);

			return true;
		}

		/// <summary>
		/// Requests the printing of the value promoted to PrintLine to the screen, followed by a new line.
		/// </summary>
		/// <returns>A completed task holding true.</returns>
		public override Task<object> EvaluateAsync()
		{
			var value = Parser.SymbolTable.Get(Base64Helper.FromBase64String("dmFsdWU="));
			Parser.InterlayerInterface.PrintLine(value);
			return Task.FromResult((object)true);
		}

		public static Node Create(Interpreter.Parser parser)
		{
			return new Node.Operation.Assign(Base64Helper.FromBase64String("UHJpbnRMaW5l"),
						new Node.Function(Base64Helper.FromBase64String("UHJpbnRMaW5l"),
							new Node.Block(new PrintLine(parser)),
							(Node.Parameter)Base64Helper.FromBase64String("dmFsdWU=")
						),
						parser
					);
		}
	}
}
