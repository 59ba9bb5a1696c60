// Written for this build: the enum of snapshot origins was missing. The codes that a recording
// gives for them are in none of the files, so the members take negative values that no code read
// from a recording matches: such snapshots keep SnapshotType.Unknown.
namespace RALBEREN.EvmeFen.Parser
{
    internal enum SnapShotOrigin
    {
        AedAnalysisResults = -1,
        AedCheckPatient = -2,
        AedPresenting = -3,
        DefibCharge = -4,
        DefibCharted = -5,
        LifeThreat = -6,
        LowLimitAlarm = -7,
        Monitoring = -8,
        Pacer = -9
    }
}
