// Kinds of shop bundle: always on sale, on sale for a time, offered for a time once its condition holds, and the invite reward.
public enum BundleType
{
    Normal = 0,
    Event = 1,
    EventTriggered = 2,
    Invite = 3,
}
