// Stands in for NGUI's UISlicedSprite (2.x): a sprite drawn as nine slices; here it holds what a sprite holds.
public class UISlicedSprite : UISprite
{
}
