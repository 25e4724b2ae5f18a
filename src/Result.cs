/// <summary>
/// The result of one delivery. It travels and is saved as one byte, so never renumber a value.
/// </summary>
public enum Result : byte
{
    OUT_BATTER_B,
    OUT_BATTER_C,
    OUT_BATTER_C_B,
    OUT_BATTER_LBW,
    OUT_BATTER_ST,
    RUNS_1_OUT_BATTER_RO,
    RUNS_1_OUT_NON_STRIKER_RO,
    RUNS_0,
    LEGBYE_1,
    BYE_1,
    RUNS_1,
    RUNS_1_MISSED_CATCH,
    NOBALL_1,
    WIDE_1,
    BYE_2,
    LEGBYE_2,
    RUNS_2,
    RUNS_2_MISSED_CATCH,
    NOBALL_2,
    WIDE_2,
    RUNS_3,
    RUNS_4,
    RUNS_6
}
