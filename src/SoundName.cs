/// <summary>
/// Sound identifiers with gaps; an unassigned member takes the previous value plus one, so
/// chip_bet_4 is 20 and slot_timer is 37.
/// </summary>
public enum SoundName
{
    empty,
    camera_shutter = 2,
    card_deal_3 = 5,
    card_deal_6 = 8,
    chip_bet_1 = 17,
    chip_bet_3 = 19,
    chip_bet_4,
    chip_bet_6 = 22,
    chip_splash_2 = 24,
    click_sound = 30,
    dashboard_song,
    prize_wheel = 35,
    prize_wheel_final,
    slot_timer,
    whoosh_sound,
    your_turn_sound = 40,
    check = 41
}
