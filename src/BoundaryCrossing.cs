/// <summary>
/// Seven boundary-crossing cases: in, out, both, and their after-collision forms.
/// </summary>
public enum BoundaryCrossing : int
{
	In, Out, InOut, In_OutAfterCollision, InAfterCollision, OutAfterCollision, InOutAfterCollision
}
