/// <summary>
/// Callback contract that receives a single int index through Accept.
/// </summary>
public interface IIndexHandler
{
	void Accept(int index);
}
