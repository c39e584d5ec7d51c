using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Framework;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
	public class AutoSequenceStep : IObjectInitializer<IciAutoSequenceStep>
	{
		/// <summary>
		/// Starts as an instance whose loaders do nothing; From replaces it with one whose loaders
		/// fill commands and properties from the mapped source, and every read of Commands or
		/// Properties goes through its Get.
		/// </summary>
		private Lazy lazy;
		/// <summary>
		/// Set only by AutoSequenceStepList when the step is added to it, and reset to null when
		/// the step is removed or replaced there, so null means the step is in no list.
		/// </summary>
		private AutoSequenceStep.AutoSequenceStepList ownerList;
		private int count;
		private readonly AutoSequenceCommand.AutoSequenceCommandList commands;
		private readonly AutoSequencePropertyCollection properties;

		[Map(Ignore = true)]
		internal int Index
		{
			// Returns -1 when the step belongs to no list.
			get { return ownerList?.IndexOf(this) ?? -1; }
			set
			{
				if (ownerList is not null)
				{
					// The owner is kept in a local because Remove sets ownerList to null. The new
					// index counts positions after removal: for [A, B, C], setting B.Index to 2
					// gives [A, C] and then [A, C, B]. Setting it on a step in no list does
					// nothing.
					var list = ownerList;
					ownerList.Remove(this);
					list.Insert(value, this);
				}
			}
		}

		public int Count { get => count; internal set => count = value; }
		public IEnumerable<AutoSequenceCommand> Commands => lazy.Get(commands);
		public IEnumerable<IAutoSequenceProperty> Properties => lazy.Get(properties);

		internal AutoSequenceCommand.AutoSequenceCommandList GetCommands() => lazy.Get(commands);
		internal AutoSequencePropertyCollection GetProperties() => lazy.Get(properties);

		#region Constructors


		internal AutoSequenceStep()
		{
			lazy = new Lazy(
				() =>
				{
				},
				() => Task.CompletedTask);
			commands = new AutoSequenceCommand.AutoSequenceCommandList(this);
			properties = new AutoSequencePropertyCollection();
		}
		IciAutoSequenceStep IObjectInitializer<IciAutoSequenceStep>.ToObject()
		{
			// Scalar members are mapped first, then commands and properties are converted one by
			// one, and any that convert to null are left out.
			var step = Map<IdiContext>.From(this).To<IciAutoSequenceStep>();
			step.Commands.AddRange(Commands
				.Select(a => new { source = a, command = AutoSequenceCommand.ToSimpleObject(a) })
				.Where(a => a.command != null)
				.Select(a => a.command));
			step.Properties.AddRange(Properties
				.Select(a => new { source = a, property = AutoSequenceProperty.ToObject(a) })
				.Where(a => a.property != null)
				.Select(a => a.property));
			return step;
		}
		async Task<IciAutoSequenceStep> IObjectInitializer<IciAutoSequenceStep>.ToObjectAsync()
		{
			var step = Map<IdiContext>.From(this).To<IciAutoSequenceStep>();
			// Commands are converted one at a time, each awaited before the next; properties use
			// the same synchronous path as ToObject.
			foreach (var command in Commands)
			{
				if (await AutoSequenceCommand.ToSimpleObjectAsync(command) is IciAutoSequenceCommand simpleCommand)
					step.Commands.Add(simpleCommand);
			}
			step.Properties.AddRange(Properties
				.Select(a => new { source = a, property = AutoSequenceProperty.ToObject(a) })
				.Where(a => a.property != null)
				.Select(a => a.property));
			return step;
		}

		object IObjectInitializer<IciAutoSequenceStep>.From(IciAutoSequenceStep source, params object[] context)
		{
			// Region is matched as a boxed nullable, so at least one Region value must be among
			// the context arguments or the call throws before anything is mapped.
			if (!context.OfType<Region?>().FirstOrDefault().HasValue)
				throw new ArgumentException("Operation requires a region.", nameof(context));
			Map<IdiContext>.From(source).To<AutoSequenceStep>(this, context);
			// The source is captured and read only when the lazy loader runs. Clearing first means
			// that running the loader again replaces the contents instead of appending duplicates.
			Action loadAll = () =>
			{
				commands.Clear();
				commands.AddRange(AutoSequenceCommand.From(source.Commands, context));
				properties.Clear();
				properties.AddRange(source.Properties.Select(a => AutoSequenceProperty.From(a)));
			};
			// The synchronous and asynchronous loaders both run the same action, so either access
			// path yields identical contents.
			lazy = new Lazy(loadAll, () =>
			{
				loadAll();
				return Task.CompletedTask;
			});
			return this;
		}
		/// <summary>
		/// Runs the synchronous From and wraps its result in a completed task.
		/// </summary>
		Task<object> IObjectInitializer<IciAutoSequenceStep>.FromAsync(IciAutoSequenceStep source, params object[] context) =>
			Task.FromResult((this as IObjectInitializer<IciAutoSequenceStep>).From(source, context));
	#endregion 


		#region Nested types

		/// <summary>
		/// Keeps each step's ownerList in step with this list, so a step sits in at most one list
		/// at a time.
		/// </summary>
		public class AutoSequenceStepList : IList<AutoSequenceStep>
		{
			private List<AutoSequenceStep> list;

			/// <summary>
			/// Null steps and steps already in this list are ignored, so adding one twice does not
			/// duplicate it. Otherwise the step is added here first, then removed from its previous
			/// list, then given this list as owner.
			/// </summary>
			private void AddToList(AutoSequenceStep a, Action<AutoSequenceStep> add)
			{
				if (a == null)
					return;
				if (ReferenceEquals(a.ownerList, this))
					return;
				add(a);
				a.ownerList?.Remove(a);
				a.ownerList = this;
			}
	
			public AutoSequenceStep this[int index]
			{
				get => list[index];
				set
				{
					var oldItem = list[index];
					// The replaced step loses its owner only inside the callback, so if the new
					// value is null or already in this list, neither the slot nor the old step
					// changes.
					AddToList(value, (a) => { list[index] = a; oldItem.ownerList = null; });
				}
			}

			public int Count => list.Count;

			public bool IsReadOnly => false;

			public void Add(AutoSequenceStep item)
				=> AddToList(item, (a) => list.Add(a));

			public void AddRange(IEnumerable<AutoSequenceStep> collection)
			{
				foreach (var item in collection)
					Add(item);
			}

			public void Clear()
			{
				// Removing through RemoveAt clears each step's owner, which List.Clear would not
				// do.
				while (Count > 0)
					RemoveAt(0);
			}

			public bool Contains(AutoSequenceStep item) => list.Contains(item);
			public void CopyTo(AutoSequenceStep[] array, int arrayIndex) => list.CopyTo(array, arrayIndex);

			public IEnumerator<AutoSequenceStep> GetEnumerator() => (IEnumerator<AutoSequenceStep>)list.GetEnumerator();

			public int IndexOf(AutoSequenceStep item) => list.IndexOf(item);

			public void Insert(int index, AutoSequenceStep item) =>
				AddToList(item, (a) => list.Insert(index, a));
			/// <summary>
			/// Items are inserted at consecutive positions: inserting [X, Y] at 1 into [A, B] gives
			/// [A, X, Y, B].
			/// </summary>
			public void InsertRange(int index, IEnumerable<AutoSequenceStep> collection)
			{
				var items = collection.ToArray();
				int a = 0;
				while (a < items.Length)
				{
					Insert(index + a, items[a]);
					a++;
				}
			}
			public bool Remove(AutoSequenceStep item)
			{
				var result = list.Remove(item);
				if (result)
					item.ownerList = null;
				return result;
			}

			public void RemoveAt(int index)
			{
				var item = list[index];
				list.RemoveAt(index);
				item.ownerList = null;
			}
		
			public void RemoveRange(int index, int count)
			{
				int a = 0;
				// Each removal shifts later items down, so the same index is removed count times:
				// RemoveRange(1, 2) on [A, B, C, D] leaves [A, D].
				while (a < count)
				{
					RemoveAt(index);
					a++;
				}
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => (System.Collections.IEnumerator)list.GetEnumerator();

			internal AutoSequenceStepList()
			{
				list = new List<AutoSequenceStep>();
			}
		}
		#endregion
	}
}
