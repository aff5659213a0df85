using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;

namespace MiraLor.Utils.FilesConversion;

/// <summary>
/// A converter that converts one file into another through the account service's client, telling
/// its progress through StateDescription; a conversion that fails throws.
/// </summary>
public interface IFileConverter : INotifyPropertyChanged
{
    string StateDescription { get; }

    Task ConvertFile(string sourceFilePath, string targetFilePath, IBrivoVia client, string password, bool useOcr, CancellationToken token = default);
}
