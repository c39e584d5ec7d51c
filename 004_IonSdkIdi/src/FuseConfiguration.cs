/*
 * Enumerations naming fuse configuration entry kinds, how values combine, and which value kind
 * applies.
 */
namespace Ion.Sdk.Idi;

internal enum FuseConfigType
{
	Table,
	List,
	Value,
	Cond,
	Multiplicator
}

internal enum FuseConfigValueAssociation
{
	None,
	And,
	Or
}

internal enum FuseConfigListValues
{
	RatedCurrent,
	DisconnectionTime
}

internal enum FuseConfigValueType
{
	None,
	Id,
	Value,
	TableId,
	GMPId
}
