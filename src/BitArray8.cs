/// <summary>
/// Eight flags in one byte; bit i is (Value >> i) &amp; 1.
/// </summary>
public struct BitArray8
{
    public byte Value;

    public BitArray8(byte value)
    {
        Value = value;
    }

    public bool this[int index]
    {
        get { return ((Value >> index) & 1) != 0; }
        set
        {
            if (value)
            {
                Value = (byte)(Value | (1 << index));
            }
            else
            {
                Value = (byte)(Value & ~(1 << index));
            }
        }
    }
}
