/*
 * Holds the parameters of one StandardAutoSequenceCommand and applies that command's rules on
 * every Add. A parameter Id must be in the command's AllowedParameters unless the parameter is
 * unknown, and Ids must be unique except for one command type. The owning command is read at each
 * Add, so its allowed list and CommandType are checked at that moment rather than captured. The
 * other members forward to the inner list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ion.Sdk.Idi
{
    using CollectionExtensions = CollectionExtensions;
    internal class AutoSequenceCommandParameterCollection : ICollection<IAutoSequenceCommandParameterData>, IEnumerable<IAutoSequenceCommandParameterData>
    {
        private List<IAutoSequenceCommandParameterData> list;
        private StandardAutoSequenceCommand command;
        public int Count => list.Count;
        public bool IsReadOnly => false;
        public void Add(IAutoSequenceCommandParameterData parameter)
        {
            // Unknown parameters skip the allowed-Id check, so data with unrecognised Ids can
            // still be stored; a known Id that is not allowed, such as 5 on a loop begin command
            // that allows only 10, throws.
            if (command.AllowedParameters.Contains(parameter.Id) == false && !(parameter is UnknownAutoSequenceCommandParameter))
            {
                throw new NotSupportedAutoSequenceCommandParameterException(parameter.Id, command.Id);
            }
            // For the command type named by this string, the same Id may appear more than once;
            // for every other type a second parameter with an existing Id throws.
            if (command.CommandType != "AIDCommandCommand.G")
            {
                bool existing = list.Any(p => p.Id == parameter.Id);
                if (existing)
                {
                    throw new AutoSequenceCommandParameterAllreadyExistsInCollectionException(parameter.Id, command.Id);
                }
            }
            list.Add(parameter);
        }
        public void AddRange(IEnumerable<IAutoSequenceCommandParameterData> parameters)
        {
            // Adds one item at a time with no rollback, so if the third item throws, the first two
            // stay in the collection.
            foreach (IAutoSequenceCommandParameterData parameter in parameters)
            {
                Add(parameter);
            }
        }
        public void Clear()
        {
            list.Clear();
        }
        /// <summary>
        /// Contains and Remove use the list's default equality and run none of the Add checks.
        /// </summary>
        public bool Contains(IAutoSequenceCommandParameterData item)
        {
            return list.Contains(item);
        }
        public void CopyTo(IAutoSequenceCommandParameterData[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }
        public bool Remove(IAutoSequenceCommandParameterData item)
        {
            return list.Remove(item);
        }
        public IEnumerator<IAutoSequenceCommandParameterData> GetEnumerator()
        {
            return list.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
        internal AutoSequenceCommandParameterCollection(StandardAutoSequenceCommand command)
        {
            this.command = command;
            this.list = new List<IAutoSequenceCommandParameterData>();
        }
    }
}
