// The two kinds of gacha: paid with social points or with premium currency. The value is the server's "gi".
public enum GachaType
{
    GachaTypeSocial = 1,
    GachaTypePremium = 2,
}
