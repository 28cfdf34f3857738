// The languages the options screen offers; each value is the TextLanguage of the same number,
// and its label is the text "GAME_LANGUAGE_" plus the value in four digits.
public enum GameLanguage
{
	ENGLISH = 0,
	JAPANESE = 1,
	KOREAN = 2,
	TRADITIONALCHINESE = 3,
	SIMPLIFIEDCHINESE = 4,
	FRENCH = 5,
	ITALIAN = 6,
	GERMAN = 7,
	SPANISH = 8,
	PORTUGUESE = 9,
	RUSSIAN = 10,
}
