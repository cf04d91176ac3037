namespace ScreenDelta.Services;

/// <summary>ライセンスの状態と、試用期間の残り日数（試用中以外は 0）。</summary>
public sealed record LicenseStatus(LicenseState State, int DaysRemaining);
