// A uint kept masked in memory, so a memory scanner does not find the plain value.
/// <summary>
/// Converts to and from uint implicitly. Each assignment draws a new mask; the default value is 0.
/// </summary>
public struct SecureUInt
{
    private static readonly System.Random s_random = new System.Random();

    private uint m_masked;
    private uint m_mask;

    public SecureUInt(uint value)
    {
        lock (s_random)
        {
            m_mask = (uint)s_random.Next(int.MinValue, int.MaxValue);
        }
        m_masked = value ^ m_mask;
    }

    public static implicit operator SecureUInt(uint value)
    {
        return new SecureUInt(value);
    }

    public static implicit operator uint(SecureUInt value)
    {
        return value.m_masked ^ value.m_mask;
    }

    public uint GetValue()
    {
        return m_masked ^ m_mask;
    }

    public override string ToString()
    {
        return ((uint)this).ToString();
    }
}
