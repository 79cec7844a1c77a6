/// <summary>
/// Zones of an island; the names are the keys of each island's price JSON and the "zone" field.
/// </summary>
public enum ZoneType
{
	Temple,
	Houses,
	Farm,
	Statue
}
