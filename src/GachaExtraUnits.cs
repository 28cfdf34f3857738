// Units a gacha hands out on top of its draw: q copies of unit i.
public class GachaExtraUnits
{
    public uint i;
    public int q;
}
