/*
 * Pairs a bundle upgrade code with the last release's registry upgrade code.
 */
namespace MiraLor.Controls.Dialogs.MsiToMsixMigration.Cleanup;

public record UpgradeCodeInfo(string UpgradeCode, string LastReleaseRegistryUpgradeCode);
