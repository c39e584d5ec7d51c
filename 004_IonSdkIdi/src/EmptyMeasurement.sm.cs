// Stand-in for the code's hidden-string helper `sm`: the texts it hides are not in the code, so it hands back only what is written, the key.
namespace Ion.Sdk.Idi
{
    public partial class EmptyMeasurement
    {
        private static string sm(int key)
        {
            return key.ToString();
        }
    }
}
