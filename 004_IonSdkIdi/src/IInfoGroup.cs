/*
 * Obsolete synchronous lookup returning info objects of the requested type.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi;

[Obsolete("Use IInfoGroupAsync")]
internal interface IInfoGroup
{
	IEnumerable<TInfo> GetList<TInfo>();
}
