/*
 * Registers a three-argument script function that forwards a multiplication request to the
 * interlayer instead of computing anything itself. When the body runs, each argument is fetched
 * from the symbol table by its parameter name and cast to string, so the interlayer receives text
 * rather than numbers. Both evaluation paths return true.
 */
using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic.Commands
{
	/// <summary>
	/// Requests a mathematical multiplication operation be carried out.
	/// </summary>
	class Multiply : Command
	{
		public Multiply(Interpreter.Parser parser) : base(parser) { }

		/// <summary>
		/// Notifies the interlayer of the request.
		/// </summary>
		/// <returns>True.</returns>
		public override object Evaluate()
		{
			var multiplier = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bXVsdGlwbGllcg==")));
			var multiplicand = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bXVsdGlwbGljYW5k")));
			var receptacle = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("cmVjZXB0YWNsZQ==")));

			// The interlayer takes the receptacle first, which differs from the order the three
			// values were read above.
			Parser.InterlayerInterface.Multiply(receptacle, multiplier, multiplicand);

			return true;
		}

		/// <summary>
		/// Notifies the interlayer of the request, asynchronously.
		/// </summary>
		/// <returns>True.</returns>
		public async override Task<object> EvaluateAsync()
		{
			var multiplier = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bXVsdGlwbGllcg==")));
			var multiplicand = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("bXVsdGlwbGljYW5k")));
			var receptacle = (string)(Parser.SymbolTable.Get(Base64Helper.FromBase64String("cmVjZXB0YWNsZQ==")));

			// Awaiting the interlayer's task means its completion, or any exception it raises,
			// comes before true is returned.
			await (Parser.InterlayerInterface.MultiplyAsync(receptacle, multiplier, multiplicand));

			return true;
		}

		public static Node Create(Interpreter.Parser parser)
		{
			// The literal Evaluate reads into receptacle is declared first, then the one read into
			// multiplicand, then the one read into multiplier, so a script call passes its
			// arguments in that order.
			return new Node.Operation.Assign(Base64Helper.FromBase64String("TXVsdGlwbHk="),
						new Node.Function(Base64Helper.FromBase64String("TXVsdGlwbHk="),
							new Node.Block(new Multiply(parser)),
							(Node.Parameter)Base64Helper.FromBase64String("cmVjZXB0YWNsZQ=="), // 0
							(Node.Parameter)Base64Helper.FromBase64String("bXVsdGlwbGljYW5k"), // 1
							(Node.Parameter)Base64Helper.FromBase64String("bXVsdGlwbGllcg==")  // 2
						),
						parser
					);
		}
	}
}
