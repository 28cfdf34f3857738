// The kind of failure a popup reports; the error popup picks its icon from it.
public enum ErrorType
{
	OtherErrors = 0,
	NotEnoughCoins = 1,
}
