/*
 * Asset holding the full and mini icon arrays for normal and promoted tournaments. Count returns
 * the length of NormalIcons.
 */
using UnityEngine;

[CreateAssetMenu]
public class TournamentIcons : ScriptableObject
{
    public Sprite[] NormalIcons;
    public Sprite[] PromotedTournamentIcons;
    public Sprite[] NormalIconsMini;
    public Sprite[] PromotedTournamentIconsMini;

    public int Count()
    {
        return NormalIcons.Length;
    }
}
