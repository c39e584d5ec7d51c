using System.Linq;

namespace Ion.Sdk.Ubasic
{
    /// <summary>
    /// A table of named values kept in a stack of scopes/frames.
    /// </summary>
    internal interface ISymbolTable
    {
        /// <summary>
        /// Associates the given name with the given value in the current scope/frame.
        /// </summary>
        void Set(string name, object value);

        /// <summary>
        /// Returns the value of the given name from the current frame. If the name is not
        /// found in the current frame, then previous frames are searched. If the name cannot
        /// be found in any frame, null is returned.
        /// </summary>
        object Get(string name);

        /// <summary>
        /// Pushes a new frame onto the table.
        /// </summary>
        void Push();

        /// <summary>
        /// Removes the top frame.
        /// </summary>
        void Pop();

        /// <summary>
        /// Removes all frames.
        /// </summary>
        void Reset();
    }
}
