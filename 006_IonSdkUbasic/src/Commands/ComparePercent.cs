using System;
using static Ion.Sdk.Ubasic.Interpreter;
using Parser = Ion.Sdk.Ubasic.Interpreter.Parser;

namespace Ion.Sdk.Ubasic.Commands
{
	/// <summary>
	/// ComparePercent j1, j2, j3 - This function peforms a percent test
	/// on the 3 jitter inputs. It returns 1 if all 3 indicate spin
	/// and 0 if fewer indicate spin.
	/// </summary>
	internal class ComparePercent : Command
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public ComparePercent(Interpreter.Parser parser) : base(parser) { }

		#endregion

		#region Methods

		/// <summary>
		/// Run the command.
		/// </summary>
		public override object Evaluate()
		{
			var m1 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.ah);
			var m2 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.ak);
			var m3 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.ab);
			return Parser.InterlayerInterface.ComparePercent(m1, m2, m3);
		}

		/// <summary>
		/// Run the command.
		/// </summary>
		public override async System.Threading.Tasks.Task<object> EvaluateAsync()
		{
			var m1 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.ah);
			var m2 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.ak);
			var m3 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.ab);
			return
				await Parser.InterlayerInterface.ComparePercentAsync(m1, m2, m3);
		}

		/// <summary>
		/// Factory method
		/// </summary>
		public static Node Create(Interpreter.Parser parser)
		{
			return new Node.Operation.Assign(
				Properties.ResourcesExt.me,
				new Node.Function(
					Properties.ResourcesExt.me,
					new Node.Block(new ComparePercent(parser)),
					new[]
					{
						(Node.Parameter) Properties.ResourcesExt.ah,
						(Node.Parameter) Properties.ResourcesExt.ak,
						(Node.Parameter) Properties.ResourcesExt.ab
					}),
				parser);
		}

		#endregion
	}
}
