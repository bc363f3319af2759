/// <summary>
/// Callback contract that receives a single int value through Submit.
/// </summary>
public interface IRangeHandler
{
	void Submit(int value);
}
