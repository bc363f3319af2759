/// <summary>
/// Three easing modes: ease in and out, linear, or custom.
/// </summary>
public enum EasingMode : int
{
	EaseInAndOut, Linear, Custom
}
