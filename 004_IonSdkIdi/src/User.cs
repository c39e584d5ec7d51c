namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A user registered in a workspace.
    /// </summary>
    public class User
    {
        public string Guid { get; internal set; }

        public string Name { get; internal set; }
    }
}
