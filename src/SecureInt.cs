// An int kept masked in memory, so a memory scanner does not find the plain value.
/// <summary>
/// Converts to and from int implicitly. Each assignment draws a new mask; the default value is 0.
/// </summary>
public struct SecureInt
{
    private static readonly System.Random s_random = new System.Random();

    private int m_masked;
    private int m_mask;

    public SecureInt(int value)
    {
        lock (s_random)
        {
            m_mask = s_random.Next(int.MinValue, int.MaxValue);
        }
        m_masked = value ^ m_mask;
    }

    public static implicit operator SecureInt(int value)
    {
        return new SecureInt(value);
    }

    public static implicit operator int(SecureInt value)
    {
        return value.m_masked ^ value.m_mask;
    }

    public override string ToString()
    {
        return ((int)this).ToString();
    }
}
