using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A new custom inspection of a data type, to be answered.
    /// </summary>
    public class EmptyCustomInspection : CustomInspection, IEmptyInspection
    {
        private EmptyCustomInspection(int dataTypeInfoId) : base(dataTypeInfoId)
        {
        }

        public void ResetToDefaultValue()
        {
            Value = null;
        }

        public static async Task<EmptyCustomInspection> CreateAsync(int dataTypeInfoId)
        {
            var instance = new EmptyCustomInspection(dataTypeInfoId);
            await instance.InitializeAsync();
            return instance;
        }
    }
}
