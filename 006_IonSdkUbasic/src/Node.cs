/*
 * Defines the syntax tree of a small uBASIC interpreter as nested node classes that each evaluate
 * to a plain object: an int for numbers, a string, a bool for comparisons and logic, a
 * List<object> for arrays, or the Function node itself. Blocks run statements in order and yield
 * the last result. Variables, assignments and calls share one ISymbolTable: a call pushes a scope,
 * binds parameters by position and pops the scope in a finally. Each node has Evaluate and
 * EvaluateAsync, and composite nodes override the async form to await their children in the same
 * order as the synchronous path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic
{
    /// <summary>
    /// A node of the uBASIC syntax tree; evaluating it runs the script part it stands for.
    /// </summary>
    internal abstract class Node
    {
        public int LineNumber { get; set; }

        public abstract object Evaluate();

        public virtual Task<object> EvaluateAsync()
        {
            // Nodes without an override use this default, which runs synchronously and wraps the
            // result in a completed task.
            return Task.FromResult(Evaluate());
        }

        /// <summary>
        /// Truth value of a result: false, 0 and null are false.
        /// </summary>
        protected static bool IsTrue(object value)
        {
            // A bool counts as itself and an int is true when nonzero. Any other non-null value is
            // true, including an empty string or a zero held in another numeric type.
            if (value is bool b) return b;
            if (value is int i) return i != 0;
            return value != null;
        }

        internal class Program : Node
        {
            private readonly Node[] statements;

            public Program(Node[] statements, ISymbolTable symbolTable)
            {
                this.statements = statements;
            }

            /// <summary>
            /// Binds the inline (built-in) functions.
            /// </summary>
            public void Declare(IEnumerable<Node> inlines)
            {
                // Each inline node is evaluated once only for its side effects, and its result is
                // dropped.
                foreach (var inline in inlines)
                    inline.Evaluate();
            }

            public override object Evaluate()
            {
                // Program and Block share Run, so a program yields the value of its last
                // statement.
                return Block.Run(statements);
            }

            public override Task<object> EvaluateAsync()
            {
                return Block.RunAsync(statements);
            }
        }

        internal class Block : Node
        {
            private readonly Node[] statements;

            public Block(IEnumerable<Node> statements)
            {
                // ToArray takes a snapshot of the sequence, so every evaluation runs the same
                // statements.
                this.statements = statements.ToArray();
            }

            public Block(params Node[] statements)
            {
                this.statements = statements;
            }

            public override object Evaluate()
            {
                return Run(statements);
            }

            public override Task<object> EvaluateAsync()
            {
                return RunAsync(statements);
            }

            internal static object Run(IEnumerable<Node> statements)
            {
                object result = null;
                // Null entries are skipped, so an empty or all-null list yields null. Otherwise
                // the result is the last statement's value, e.g. the statements x = 1 and x + 2
                // give 3.
                foreach (var statement in statements.Where(s => s != null))
                    result = statement.Evaluate();
                return result;
            }

            internal static async Task<object> RunAsync(IEnumerable<Node> statements)
            {
                object result = null;
                // Statements are awaited one at a time, so side effects happen in the same order
                // as in Run.
                foreach (var statement in statements.Where(s => s != null))
                    result = await statement.EvaluateAsync();
                return result;
            }
        }

        internal class Variable : Node
        {
            private readonly ISymbolTable symbolTable;

            public string Name { get; }

            public Variable(string name, ISymbolTable symbolTable)
            {
                Name = name;
                this.symbolTable = symbolTable;
            }

            public override object Evaluate()
            {
                return symbolTable.Get(Name);
            }
        }

        internal class Number : Node
        {
            private readonly int value;

            public Number(int value)
            {
                this.value = value;
            }

            public override object Evaluate()
            {
                return value;
            }
        }

        internal class Text : Node
        {
            private readonly string value;

            public Text(string value)
            {
                this.value = value;
            }

            public override object Evaluate()
            {
                return value;
            }
        }

        internal class Array : Node
        {
            private readonly List<Node> items;

            public Array(List<Node> items)
            {
                this.items = items;
            }

            public override object Evaluate()
            {
                // Each evaluation builds a new List<object>, so two evaluations of the same
                // literal give two separate lists. Items are evaluated left to right.
                return items.Select(i => i.Evaluate()).ToList();
            }

            public override async Task<object> EvaluateAsync()
            {
                var list = new List<object>();
                // Items are awaited one by one, keeping the left-to-right order.
                foreach (var item in items)
                    list.Add(await item.EvaluateAsync());
                return list;
            }
        }

        internal class ArrayUpdate : Node
        {
            private readonly Node array;
            private readonly Node index;
            private readonly Node value;

            public ArrayUpdate(Node array, Node index, Node value)
            {
                this.array = array;
                this.index = index;
                this.value = value;
            }

            public override object Evaluate()
            {
                // The value is evaluated before the array and the index. The array must evaluate
                // to an IList and the index to a boxed int, or the casts throw, and an index
                // outside the list also throws. The assigned value is the node's result.
                var v = value.Evaluate();
                ((IList)array.Evaluate())[(int)index.Evaluate()] = v;
                return v;
            }

            public override async Task<object> EvaluateAsync()
            {
                // Same order as Evaluate: the value, then the array, then the index.
                var v = await value.EvaluateAsync();
                ((IList)await array.EvaluateAsync())[(int)await index.EvaluateAsync()] = v;
                return v;
            }
        }

        internal class While : Node
        {
            private readonly Node condition;
            private readonly Node block;

            public While(Node condition, Node block)
            {
                this.condition = condition;
                this.block = block;
            }

            public override object Evaluate()
            {
                object result = null;
                // The condition is evaluated again before every pass. The loop yields the last
                // body result, or null when the body never runs.
                while (IsTrue(condition.Evaluate()))
                    result = block.Evaluate();
                return result;
            }

            public override async Task<object> EvaluateAsync()
            {
                object result = null;
                while (IsTrue(await condition.EvaluateAsync()))
                    result = await block.EvaluateAsync();
                return result;
            }
        }

        internal class If : Node
        {
            private readonly Node condition;
            private readonly Node thenBlock;
            private readonly Node elseBlock;

            public If(Node condition, Node thenBlock, Node elseBlock)
            {
                this.condition = condition;
                this.thenBlock = thenBlock;
                this.elseBlock = elseBlock;
            }

            public override object Evaluate()
            {
                // With no else branch, a false condition gives null.
                return IsTrue(condition.Evaluate()) ? thenBlock.Evaluate() : elseBlock?.Evaluate();
            }

            public override async Task<object> EvaluateAsync()
            {
                if (IsTrue(await condition.EvaluateAsync()))
                    return await thenBlock.EvaluateAsync();
                return elseBlock == null ? null : await elseBlock.EvaluateAsync();
            }
        }

        /// <summary>
        /// A function value: its parameters and body. Evaluating it yields the function itself.
        /// </summary>
        internal class Function : Node
        {
            public string Name { get; }
            public Node Body { get; }
            public List<Parameter> Parameters { get; }

            public Function(string name, Node body, IEnumerable<Parameter> parameters)
            {
                Name = name;
                Body = body;
                Parameters = parameters.ToList();
            }

            public Function(string name, Node body, params Parameter[] parameters)
                : this(name, body, (IEnumerable<Parameter>)parameters)
            {
            }

            public override object Evaluate()
            {
                // Evaluating a definition yields the node itself, and a call later gets it back by
                // casting the variable's value to Function.
                return this;
            }
        }

        /// <summary>
        /// A parameter of a function definition (by name) or an argument of a call (by value).
        /// </summary>
        internal class Parameter
        {
            /// <summary>
            /// A definition uses the name form and a call argument uses the value form: Call reads
            /// Name from the function's parameters and Value from its arguments.
            /// </summary>
            public string Name { get; }
            public Node Value { get; }

            public Parameter(string name)
            {
                Name = name;
            }

            public Parameter(Node value)
            {
                Value = value;
            }

            /// <summary>
            /// Lets a string stand for a named parameter, e.g. new Function("f", body, "a", "b").
            /// </summary>
            public static implicit operator Parameter(string name)
            {
                return new Parameter(name);
            }
        }

        internal abstract class Operation : Node
        {
            internal class Call : Operation
            {
                private readonly Variable function;
                private readonly List<Parameter> arguments;
                private readonly ISymbolTable symbolTable;

                public Call(Variable function, List<Parameter> arguments, ISymbolTable symbolTable)
                {
                    this.function = function;
                    this.arguments = arguments;
                    this.symbolTable = symbolTable;
                }

                public override object Evaluate()
                {
                    // The variable must hold a Function, or the cast throws. All arguments are
                    // evaluated in the caller's scope before the new scope is pushed.
                    var f = (Function)function.Evaluate();
                    var values = arguments.Select(a => a.Value.Evaluate()).ToList();
                    Enter(f, values);
                    try
                    {
                        return f.Body.Evaluate();
                    }
                    finally
                    {
                        // The finally pops the scope even when the body throws, keeping the symbol
                        // table balanced with the Push in Enter.
                        symbolTable.Pop();
                    }
                }

                public override async Task<object> EvaluateAsync()
                {
                    var f = (Function)await function.EvaluateAsync();
                    var values = new List<object>();
                    // Arguments are awaited one at a time, left to right, matching the synchronous
                    // order.
                    foreach (var argument in arguments)
                        values.Add(await argument.Value.EvaluateAsync());
                    Enter(f, values);
                    try
                    {
                        return await f.Body.EvaluateAsync();
                    }
                    finally
                    {
                        symbolTable.Pop();
                    }
                }

                private void Enter(Function f, List<object> values)
                {
                    symbolTable.Push();
                    // Binding stops at the shorter of the two lists, so surplus arguments are
                    // dropped and unmatched parameters are not set, e.g. f(a, b) called with one
                    // argument sets only a.
                    for (var i = 0; i < f.Parameters.Count && i < values.Count; i++)
                        symbolTable.Set(f.Parameters[i].Name, values[i]);
                }
            }

            internal class Assign : Operation
            {
                private readonly string name;
                private readonly Node value;
                private readonly ISymbolTable symbolTable;

                public Assign(string name, Node value, ISymbolTable symbolTable)
                {
                    this.name = name;
                    this.value = value;
                    this.symbolTable = symbolTable;
                }

                public override object Evaluate()
                {
                    // The value is evaluated first and returned after binding, so the node's
                    // result is the assigned value.
                    var v = value.Evaluate();
                    symbolTable.Set(name, v);
                    return v;
                }

                public override async Task<object> EvaluateAsync()
                {
                    var v = await value.EvaluateAsync();
                    symbolTable.Set(name, v);
                    return v;
                }
            }

            internal class Binary : Operation
            {
                private readonly TokenType op;
                private readonly Node left;
                private readonly Node right;

                public Binary(TokenType op, Node left, Node right)
                {
                    this.op = op;
                    this.left = left;
                    this.right = right;
                }

                public override object Evaluate()
                {
                    var l = left.Evaluate();
                    // And and Or short-circuit: the right side is not evaluated when the left
                    // already decides, e.g. 0 And f() gives false without calling f.
                    if (op == TokenType.And && !IsTrue(l)) return false;
                    if (op == TokenType.Or && IsTrue(l)) return true;
                    return Apply(l, right.Evaluate());
                }

                public override async Task<object> EvaluateAsync()
                {
                    var l = await left.EvaluateAsync();
                    if (op == TokenType.And && !IsTrue(l)) return false;
                    if (op == TokenType.Or && IsTrue(l)) return true;
                    return Apply(l, await right.EvaluateAsync());
                }

                private object Apply(object l, object r)
                {
                    switch (op)
                    {
                        case TokenType.Add:
                            // Add concatenates when either side is a string, e.g. "n=" + 3 gives
                            // "n=3". Otherwise both sides must be boxed ints.
                            if (l is string || r is string) return string.Concat(l, r);
                            return (int)l + (int)r;
                        case TokenType.Subtract: return (int)l - (int)r;
                        case TokenType.Multiply: return (int)l * (int)r;
                        // Division truncates toward zero, e.g. 7 / 2 gives 3 and -7 / 2 gives -3,
                        // and a zero divisor throws DivideByZeroException.
                        case TokenType.Divide: return (int)l / (int)r;
                        // Equality uses object.Equals, so a boxed 1 and the string "1" are
                        // unequal, while two ints compare by value.
                        case TokenType.Equal: return Equals(l, r);
                        case TokenType.NotEqual: return !Equals(l, r);
                        case TokenType.LessThan: return Compare(l, r) < 0;
                        case TokenType.GreaterThan: return Compare(l, r) > 0;
                        case TokenType.LessOrEqualThan: return Compare(l, r) <= 0;
                        case TokenType.GreaterOrEqualThan: return Compare(l, r) >= 0;
                        case TokenType.And:
                        // Reached only when the left side did not decide, so the result is the
                        // truth of the right side as a bool.
                        case TokenType.Or: return IsTrue(r);
                        default: throw new InvalidOperationException("Unknown operator " + op + ".");
                    }
                }

                private static int Compare(object l, object r)
                {
                    // Two strings compare ordinally by character code, e.g. "B" sorts before "a".
                    // Any other pair must be two ints.
                    if (l is string ls && r is string rs) return string.CompareOrdinal(ls, rs);
                    return ((int)l).CompareTo((int)r);
                }
            }

            internal class Negative : Operation
            {
                private readonly Node value;

                public Negative(Node value)
                {
                    this.value = value;
                }

                public override object Evaluate()
                {
                    // Unary minus needs a boxed int, and any other value fails the cast.
                    return -(int)value.Evaluate();
                }

                public override async Task<object> EvaluateAsync()
                {
                    return -(int)await value.EvaluateAsync();
                }
            }

            internal class Negate : Operation
            {
                private readonly Node value;

                public Negate(Node value)
                {
                    this.value = value;
                }

                public override object Evaluate()
                {
                    // Logical not goes through IsTrue, so not 5 gives false and not null gives
                    // true.
                    return !IsTrue(value.Evaluate());
                }

                public override async Task<object> EvaluateAsync()
                {
                    return !IsTrue(await value.EvaluateAsync());
                }
            }

            internal class GetListItem : Operation
            {
                private readonly Node list;
                private readonly Node index;

                public GetListItem(Node list, Node index)
                {
                    this.list = list;
                    this.index = index;
                }

                public override object Evaluate()
                {
                    // Reads by zero-based index through IList. A non-list value, a non-int index
                    // or an index outside the list throws.
                    return ((IList)list.Evaluate())[(int)index.Evaluate()];
                }

                public override async Task<object> EvaluateAsync()
                {
                    // The list is evaluated before the index, as in the synchronous path.
                    return ((IList)await list.EvaluateAsync())[(int)await index.EvaluateAsync()];
                }
            }
        }
    }
}
