/// <summary>
/// Game servers BootManager can connect to.
/// </summary>
public enum ServerName
{
	Local,
	Dev,
	Prod,
	Custom
}
