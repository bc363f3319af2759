/// <summary>
/// Contract that takes one int value in each call to Consume.
/// </summary>
public interface IValueSink
{
	void Consume(int value);
}
