/// <summary>
/// Names iTween action kinds, with all as 0, the default.
/// </summary>
public enum iTweenFSMType
{
	all,
	move,
	rotate,
	scale,
	shake,
	position,
	value,
	look
}
