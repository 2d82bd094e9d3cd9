/*
 * Feeds the out-of-gamechips view: the message, the current table, stake configs for cash tables,
 * the arena template, and two observable bankrolls whose changes rerun the lower-stake check.
 */
using System.Collections.Generic;

using Core.Views;

class OutOfGamechipsWindowModel : Model
{
    public string Message;
    public string TableGID;
    public bool CloseTable;
    public Dictionary<int, TableStakeConfig> StakesConfigs;

    public GameType GameType;

    public bool IsArena = false;
    public int TemplateId = -1;

    public ObservableField<long> Bankroll = new ObservableField<long>();
    public ObservableField<int>  BankrollGold = new ObservableField<int>();
}
