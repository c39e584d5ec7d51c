using static Ion.Sdk.Ubasic.Interpreter;
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
	/// <summary>
	/// Request to print the variable promoted to Print() to the screen.
	/// </summary>
	class Print : Command
	{
		public Print(Interpreter.Parser parser) : base(parser) { }

		/// <summary>
		/// Prints the value variable to the screen.
		/// </summary>
		/// <returns>The value.</returns>
		public override object Evaluate()
		{
			var value = Parser.SymbolTable.Get(Base64Helper.FromBase64String("dmFsdWU="));
			Parser.InterlayerInterface.Print(value);
			return value;
		}

		/// <summary>
		/// Prints the value variable to the screen.
		/// </summary>
		/// <returns>The value.</returns>
		public override Task<object> EvaluateAsync()
		{
			var value = Parser.SymbolTable.Get(Base64Helper.FromBase64String("dmFsdWU="));
			Parser.InterlayerInterface.Print(value);
			return Task.FromResult(value);
		}

		public static Node Create(Interpreter.Parser parser)
		{
			return new Node.Operation.Assign(Base64Helper.FromBase64String("UHJpbnQ="),
						new Node.Function(Base64Helper.FromBase64String("UHJpbnQ="),
							new Node.Block(new Print(parser)),
							(Node.Parameter)Base64Helper.FromBase64String("dmFsdWU=") //0
						),
						parser
					);
		}
	}
}
