/// <summary>
/// An entry of the cash grind's "modifiers" list (JSON). The client reads none of its fields; the
/// stake modifiers it uses come as StakeModifier.
/// </summary>
public class CashGrindModifier
{
}
