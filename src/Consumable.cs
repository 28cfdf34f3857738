// The store's kind of product: a consumable can be bought again and again.
public enum Consumable
{
    kConsumable = 0,
}
