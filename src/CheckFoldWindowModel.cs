/*
 * Data the check/fold window needs to answer for one table.
 */
using UnityEngine;

public class CheckFoldWindowModel : Model
{
    public int Step;
    public PokerAnswerCategory PokerAnswerCategory;
    public string tableGID;
    
    public ObservableField<bool> FoldButtonState;
}
