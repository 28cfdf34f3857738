// What one entry of a bundle gives.
public enum BundleContentType
{
    Coins,
    SocialCurrency,
    HeroPower,
    Energy,
    InventorySpace,
    EvolutionMaterial,
    Units,
}
