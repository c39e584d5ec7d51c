/*
 * Lists the Yes, No and Ok buttons that a worker's ReplyToMessage overload accepts as a reply.
 */
namespace Ion.Sdk.Ici
{
    public enum BlackBoxMessageButtons
    {
        Yes = 0,
        No = 1,
        Ok = 2,
    }
}
