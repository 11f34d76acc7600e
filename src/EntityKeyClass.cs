/// <summary>
/// The entity key the server sends along with a discount code; the app reads none of it.
/// </summary>
public class EntityKeyClass
{
}
