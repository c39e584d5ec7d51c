/*
 * Declares an internal class with no members or behaviour.
 */
namespace Ion.Sdk.Idi.Base
{
  internal class Empty
  {
  }
}
