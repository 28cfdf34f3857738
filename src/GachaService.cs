// Holds gacha data between screens: the gacha of the bundle whose preview is open.
using EvbeDor;

public class GachaService : CSingleton
{
    public Gacha BundleData;
}
