/// <summary>
/// One entry of the server's list of a user's books (api/Book?userID=).
/// </summary>
public class User
{
	public int BookID;
}
