// The body animations of the 3D skill character, in the order of its trigger list (Idle is 0).
public enum BodyAnimType
{
	Idle = 0,
	Cute1,
	Cute2,
	Power1,
	Power2,
	Super
}
