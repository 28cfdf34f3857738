/// <summary>
/// ショップ決済確認画面パターン
/// </summary>
public enum ShopConfirmationType : int
{
	/// <summary>
	/// エネルギー
	/// </summary>
	Energy = 0,

	/// <summary>
	/// アイテムBOX
	/// </summary>
	InventoryCapacity = 1,

	/// <summary>
	/// 友達枠
	/// </summary>
	FriendCapacity = 2,

	/// <summary>
	/// ヘロ石
	/// </summary>
	HeroPower = 3,

	/// <summary>
	/// IAP
	/// </summary>
	IAP = 4,

	/// <summary>
	/// ヘロ石＆★の両方が足りない場合
	/// </summary>
	HeroPowerAndIAP = 5,
}
