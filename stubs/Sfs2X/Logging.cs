// Replaces the SmartFox client API's Sfs2X.Logging namespace, which callers import without naming a type from it.
namespace Sfs2X.Logging
{
    public enum LogLevel { DEBUG, INFO, WARN, ERROR }
}
