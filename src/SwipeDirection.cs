// The direction of a horizontal swipe over a scrolling list (the gacha banners).
public enum SwipeDirection
{
	SwipeDirectionNone,
	SwipeDirectionLeft,
	SwipeDirectionRight
}
