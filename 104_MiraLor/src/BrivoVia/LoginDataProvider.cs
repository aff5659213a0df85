/*
 * Supplies the login exchange-code parameters by awaiting the injected BrivoVia service directly,
 * adding nothing of its own.
 */
using QuareFen.BrivoVia;
using QuareFen.Wpf.Controls;

namespace MiraLor.BrivoVia;

public class LoginDataProvider : ILoginDataProvider {
    private readonly IBrivoViaService brivoViaService;

    public LoginDataProvider(IBrivoViaService brivoViaService) {
        this.brivoViaService = brivoViaService;
    }

    public async Task<string> GetExchangeCodeParameters() {
        return await this.brivoViaService.GetExchangeCodeParameters();
    }
}
