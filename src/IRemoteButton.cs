/// <summary>
/// A button shared with the other seats: ButtonManager keeps it by its id and, when the server
/// relays a press from another seat ("button" {id, op}), hands it the option value.
/// </summary>
public interface IRemoteButton
{
	void OnRemoteClick(int option);
}
