/*
 * Defines an inspection scope that reports itself as always valid and not modifiable. A private
 * constructor routes creation through the synchronous or asynchronous factory, each of which
 * builds the instance and finishes initialization before returning it.
 */
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Represents a custom inspection scope.
    /// </summary>
    public class CustomInspectionScope : CustomInspection
    {
        #region Constructor

        /// <summary>
        /// Private, so no caller can obtain an instance that skipped initialization.
        /// </summary>
        private CustomInspectionScope(int dataTypeInfoId) : base(dataTypeInfoId)
        {
        }

        #endregion

        #region Properties

        /// <inheritdoc/>
        public override bool IsValid => true;

        internal override bool IsModifiable => false;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public static CustomInspectionScope Create(int dataTypeInfoId)
        {
            var instance = new CustomInspectionScope(dataTypeInfoId);
            // Initialization completes before the caller receives the instance.
            instance.Initialize();
            return instance;
        }

        /// <inheritdoc/>
        public static async Task<CustomInspectionScope> CreateAsync(int dataTypeInfoId)
        {
            var instance = new CustomInspectionScope(dataTypeInfoId);
            // Awaited, so the task yields the instance only after asynchronous initialization
            // finishes.
            await instance.InitializeAsync();
            return instance;
        }

        #endregion
    }
}
