/// <summary>
/// One value of a UI configuration as UiConfigBuilder.menuloader builds it: a variable of a data
/// type. A new variable has no type yet; SetArrayValue makes it an ARRAY whose value is the given
/// array variable.
/// </summary>
public class ConfigVariable
{
    public enum DataType { NULL, ARRAY }

    public DataType type;
    public ConfigVariable arrayValue;

    public ConfigVariable() : this(DataType.NULL)
    {
    }

    public ConfigVariable(DataType type)
    {
        this.type = type;
    }

    public void SetArrayValue(ConfigVariable value)
    {
        type = DataType.ARRAY;
        arrayValue = value;
    }
}
