// One gift of an inbox message: quantity of a type ("gold", "premium_currency", "social_currency", "energy", "hero_power", "unit", "evo_material"); key is the unit or material id.
public class InboxGift
{
    public string type;
    public int key;
    public int quantity;
}
