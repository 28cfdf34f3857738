/// <summary>
/// 10多言語対応
/// </summary>
public enum TextLanguage : int
{
	/// <summary>
	/// 英語
	/// </summary>
	ENGLISH = 0,

	/// <summary>
	/// 日本語
	/// </summary>
	JAPANESE = 1,

	/// <summary>
	/// 韓国語
	/// </summary>
	KOREAN = 2,

	/// <summary>
	/// 繁体中国語
	/// </summary>
	TRADITIONALCHINESE = 3,

	/// <summary>
	/// 簡体中国語
	/// </summary>
	SIMPLIFIEDCHINESE = 4,

	/// <summary>
	/// フランス語
	/// </summary>
	FRENCH = 5,

	/// <summary>
	/// イタリア語
	/// </summary>
	ITALIAN = 6,

	/// <summary>
	/// ドイツ語
	/// </summary>
	GERMAN = 7,

	/// <summary>
	/// スペイン語
	/// </summary>
	SPANISH = 8,

	/// <summary>
	/// ポルトガル語
	/// </summary>
	PORTUGUESE = 9,

	/// <summary>
	/// ロシア語
	/// </summary>
	RUSSIAN = 10,
}
