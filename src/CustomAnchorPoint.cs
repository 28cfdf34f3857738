// Where a unit figure sits in a frame and how large: one row of Textures/UnitUIFrame/UI_AnchorPoint.
public class CustomAnchorPoint
{
	public float x;
	public float y;
	public float scaleX = 1f;
	public float scaleY = 1f;
}
