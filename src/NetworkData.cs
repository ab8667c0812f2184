/// <summary>
/// One request's outcome: error text, empty on success, and the response body.
/// </summary>
public class NetworkData
{
    public string error;
    public string data;
}
