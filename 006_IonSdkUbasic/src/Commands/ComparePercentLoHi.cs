using System;
using static Ion.Sdk.Ubasic.Interpreter;
using Parser = Ion.Sdk.Ubasic.Interpreter.Parser;

namespace Ion.Sdk.Ubasic.Commands
{
	/// <summary>
	/// ComparePercentLoHi j1, j2, j3, j4 "hi"/"lo" - This function peforms a percent test
	/// on the 4 jitter inputs. It returns 1 if all 4 indicate spin
	/// and 0 if fewer indicate spin.
	/// </summary>
	internal class ComparePercentLoHi : Command
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public ComparePercentLoHi(Interpreter.Parser parser) : base(parser) { }

		#endregion

		#region Methods

		/// <summary>
		/// Run the command.
		/// </summary>
		public override object Evaluate()
		{
			var m1 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.r);
			var m2 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.i);
			var m3 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.l);
			var m4 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.m);
			return Parser.InterlayerInterface.ComparePercentLoHi(m1, m2, m3, m4);
		}

		/// <summary>
		/// Run the command.
		/// </summary>
		public override async System.Threading.Tasks.Task<object> EvaluateAsync()
		{
			var m1 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.r);
			var m2 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.i);
			var m3 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.l);
			var m4 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.m);
			return
				await Parser.InterlayerInterface.ComparePercentLoHiAsync(m1, m2, m3, m4);
		}

		/// <summary>
		/// Factory method
		/// </summary>
		public static Node Create(Interpreter.Parser parser)
		{
			return new Node.Operation.Assign(
				Properties.ResourcesExt.bk,
				new Node.Function(
					Properties.ResourcesExt.bk,
					new Node.Block(new ComparePercentLoHi(parser)),
					new[]
					{
						(Node.Parameter) Properties.ResourcesExt.r,
						(Node.Parameter) Properties.ResourcesExt.i,
						(Node.Parameter) Properties.ResourcesExt.l,
						(Node.Parameter) Properties.ResourcesExt.m
					}),
				parser);
		}

		#endregion
	}
}
