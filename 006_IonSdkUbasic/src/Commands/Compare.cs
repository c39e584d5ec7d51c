using System;
using System.Collections.Generic;
using static Ion.Sdk.Ubasic.Interpreter;
using Parser = Ion.Sdk.Ubasic.Interpreter.Parser;

namespace Ion.Sdk.Ubasic.Commands
{
	/// <summary>
	/// Compare j1, j2, j3 - This function peforms a percent test
	/// on the 3 jitter inputs. It returns 1 if all 3 indicate spin
	/// and 0 if fewer indicate spin.
	/// </summary>
	internal class Compare : Command
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public Compare(Parser parser) : base(parser) { }

		#endregion

		#region Methods

		/// <summary>
		/// Run the command.
		/// </summary>
		public override object Evaluate()
		{
			var m1 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.f);
			var m2 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.j);
			var m3 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.ag);
			return Parser.InterlayerInterface.Compare(m1, m2, m3);
		}

		/// <summary>
		/// Run the command.
		/// </summary>
		public override async System.Threading.Tasks.Task<object> EvaluateAsync()
		{
			var m1 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.f);
			var m2 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.j);
			var m3 = (string) Parser.SymbolTable.Get(Properties.ResourcesExt.ag);
			return
				await Parser.InterlayerInterface.CompareAsync(m1, m2, m3);
		}

		/// <summary>
		/// Factory method
		/// </summary>
		public static Node Create(Parser parser)
		{
			return new Node.Operation.Assign(
				Properties.ResourcesExt.ke,
				new Node.Function(
					Properties.ResourcesExt.ke,
					new Node.Block(new Compare(parser)),
					new List<Node.Parameter>
					{
						(Node.Parameter) Properties.ResourcesExt.f,
						(Node.Parameter) Properties.ResourcesExt.j,
						(Node.Parameter) Properties.ResourcesExt.ag
					}),
				parser);
		}

		#endregion
	}
}
