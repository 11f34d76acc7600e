/// <summary>
/// The server's configuration entry (API/Configurations): versions as text.
/// </summary>
public class XMLData
{
	public string CurrentXMLVersion;
	public string CurrentApplicationVersion;
}
