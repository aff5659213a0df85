using System.Collections.Generic;
using MiraLor.Controls.Consumables;

namespace MiraLor.Controls.Dialogs.Consumables;

/// <summary>
/// Maps a token balance to the features it can pay for.
/// </summary>
public interface IConsumableFeatures
{
    /// <summary>
    /// Returns all supported features mapped to tokens count.
    /// </summary>
    /// <param name="tokens">Tokens count.</param>
    /// <returns>List of Consumable Features.</returns>
    IEnumerable<ConsumableFeature> Get(long tokens);
}
