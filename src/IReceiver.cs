/// <summary>
/// Generic contract that takes one item of type T through Receive.
/// </summary>
public interface IReceiver<T>
{
	void Receive(T item);
}
