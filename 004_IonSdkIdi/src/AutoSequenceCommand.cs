using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Tests;

namespace Ion.Sdk.Idi
{
    // classes for accessing auto sequence simple objects (Ion.Sdk.Ici.Data)
    public class NotSupportedAutoSequenceCommandParameterException : Exception
    {
        internal NotSupportedAutoSequenceCommandParameterException(int index, int parameterID) :
            base(string.Format("{0}: {1}", index, parameterID))
        {
        }
    }

    public class AutoSequenceCommandParameterAllreadyExistsInCollectionException : Exception
    {
        internal AutoSequenceCommandParameterAllreadyExistsInCollectionException(int index, int parameterID) : 
            base(string.Format("{0}: {1}", index, parameterID))
        {
        }
    }

    public abstract class AutoSequenceCommand
    {
        public class AutoSequenceCommandList : IList<AutoSequenceCommand>
        {
            private List<AutoSequenceCommand> list;
            private AutoSequenceStep parentStep;

            private void AddToList(AutoSequenceCommand value, Action<AutoSequenceCommand> action)
            {
                if (value == null) return;
                if (value.ownerList == this) return;
                action(value);
                if (value.ownerList != null)
                {
                    value.ownerList.Remove(value);
                }
                value.ownerList = this;
            }

            #region IList Members

            public AutoSequenceCommand this[int index]
            {
                get
                {
                    return list[index];
                }
                set
                {
                    AutoSequenceCommand command = list[index];

                    AddToList(value, a => { list[index] = a; command.ownerList = null; });
                }
            }

            #endregion

            #region ICollection Members

            public int Count
            {
                get
                {
                    return list.Count;
                }
            }

            #endregion

            #region IList Members

            public void Add(AutoSequenceCommand item)
            {
                AddToList(item, a => list.Add(a));
            }

            public void AddRange(IEnumerable<AutoSequenceCommand> collection)
            {
                foreach (AutoSequenceCommand command in collection)
                {
                    Add(command);
                }
            }

            public void Clear()
            {
                while (Count > 0)
                {
                    RemoveAt(0);
                }
            }

            public bool Contains(AutoSequenceCommand item)
            {
                return list.Contains(item);
            }

            public void CopyTo(AutoSequenceCommand[] array, int arrayIndex)
            {
                list.CopyTo(array, arrayIndex);
            }

            public bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }

            public IEnumerator<AutoSequenceCommand> GetEnumerator()
            {
                return list.GetEnumerator();
            }

            public int IndexOf(AutoSequenceCommand item)
            {
                return list.IndexOf(item);
            }

            public void Insert(int index, AutoSequenceCommand item)
            {
                AddToList(item, a => list.Insert(index, a));
            }

            public void InsertRange(int index, IEnumerable<AutoSequenceCommand> collection)
            {
                int offset = 0;
                AutoSequenceCommand[] array = collection.ToArray();
                while (offset < array.Length)
                {
                    Insert(index + offset, array[offset]);
                    offset++;
                }
            }


            public bool Remove(AutoSequenceCommand item)
            {
                bool result = list.Remove(item);
                if (result)
                {
                    item.ownerList = null;
                }
                return result;
            }

            public void RemoveAt(int index)
            {
                AutoSequenceCommand command = list[index];
                list.RemoveAt(index);
                command.ownerList = null;
            }
            #endregion

            #region IList Members
            public void RemoveRange(int index, int count)
            {
                int offset = 0;
                while (offset < count)
                {
                    RemoveAt(index);
                    offset++;
                }
            }
            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return list.GetEnumerator();
            }

            #endregion

            internal AutoSequenceStep ParentStep { get { return parentStep; } }

            internal AutoSequenceCommandList(AutoSequenceStep parentStep)
            {
                this.list = new List<AutoSequenceCommand>();
                this.parentStep = parentStep;
            }

            internal AutoSequenceCommandList() : this(null)
            { }
        }

        protected AutoSequenceCommandList ownerList = null;

        internal int Index
        {
            get
            {
                return (ownerList != null) ? ownerList.IndexOf(this) : -1;
            }
            set
            {
                if (ownerList != null)
                {
                    AutoSequenceCommandList o = ownerList;
                    ownerList.Remove(this);
                    o.Insert(value, this);
                }
            }
        }

        internal AutoSequenceCommand()
        {
        }

        internal AutoSequenceCommand(AutoSequenceCommand source)
        {
            this.ownerList = null;
        }

        internal static IciAutoSequenceCommand ToSimpleObject(AutoSequenceCommand command)
        {
            if (command is IObjectInitializer<IciMeasurementAutoSequenceCommand>)
            {
                IObjectInitializer<IciMeasurementAutoSequenceCommand> obj = (command as IObjectInitializer<IciMeasurementAutoSequenceCommand>);
                return obj.ToObject();
            }
            else if (command is IObjectInitializer<IciAutoSequenceCommand>)
            {
                IObjectInitializer<IciAutoSequenceCommand> obj = (command as IObjectInitializer<IciAutoSequenceCommand>);
                return obj.ToObject();
            }
            return null;
        }

        internal static async Task<IciAutoSequenceCommand> ToSimpleObjectAsync(AutoSequenceCommand command)
        {
            if (command is IObjectInitializer<IciMeasurementAutoSequenceCommand>)
            {
                IObjectInitializer<IciMeasurementAutoSequenceCommand> obj = (command as IObjectInitializer<IciMeasurementAutoSequenceCommand>);
                return await obj.ToObjectAsync();
            }
            else if (command is IObjectInitializer<IciAutoSequenceCommand>)
            {
                IObjectInitializer<IciAutoSequenceCommand> obj = (command as IObjectInitializer<IciAutoSequenceCommand>);
                return await obj.ToObjectAsync();
            }
            return null;
        }

        internal static AutoSequenceCommand From(IciAutoSequenceCommand command, params object[] context)
        {
            if (command is IciStandardAutoSequenceCommand)
            {
                return StandardAutoSequenceCommand.From(command as IciStandardAutoSequenceCommand);
            }
            else if (command is IciMeasurementAutoSequenceCommand)
            {
                if ((command as IciMeasurementAutoSequenceCommand).Tests.Any())
                {
                    return (command as IciMeasurementAutoSequenceCommand).Create(() => new MeasurementAutoSequenceCommand(), context);
                }
            }
            return null;
        }

        internal static IEnumerable<AutoSequenceCommand> From(IEnumerable<IciAutoSequenceCommand> commands, params object[] context)
        {
            return commands.Select(c => new { command = c, result = From(c, context) }).Where(e => e.result != null).Select(e => e.result);
        }
    }
}
