namespace MiraLor.Partners;

/// <summary>
/// The partners whose installs the suite tells apart; a partner is read by this name from the
/// install data, and None stands for no partner or one that is not known.
/// </summary>
public enum PartnerName
{
    None,
    Briveria,
    Dalmeza,
    EvdeRel,
    KeyRequiredRetail,
    MVM
}
