/// <summary>
/// Thirty-two flags in four bytes; bit i is (Value >> i) &amp; 1.
/// </summary>
public struct BitArray32
{
    public uint Value;

    public BitArray32(uint value)
    {
        Value = value;
    }

    public bool this[int index]
    {
        get { return ((Value >> index) & 1u) != 0; }
        set
        {
            if (value)
            {
                Value |= 1u << index;
            }
            else
            {
                Value &= ~(1u << index);
            }
        }
    }
}
