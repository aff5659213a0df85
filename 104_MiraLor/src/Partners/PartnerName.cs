namespace MiraLor.Partners;

/// <summary>
/// The partners that distribute the programs, as their names are stored (read ignoring case);
/// None when the program came from no partner. BRIVERIA is the other spelling of Briveria that
/// some programs use.
/// </summary>
public enum PartnerName
{
    None,
    EvdeRel,
    Dalmeza,
    MVM,
    KeyRequiredRetail,
    Briveria,
    BRIVERIA = Briveria
}
