/// <summary>
/// One prize of a shop bundle or offer (JSON): type is a prize kind such as "gc" or "gift_points".
/// </summary>
public class BundlePrize
{
    public string type;
    public long value;
}
