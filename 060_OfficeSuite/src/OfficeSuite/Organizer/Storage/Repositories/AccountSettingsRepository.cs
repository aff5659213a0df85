using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Common;


namespace OfficeSuite.Organizer.Storage.Repositories;

[AutoGenerateRepository("AccountSetting")]
partial class AccountSettingsRepository(DataContext dataContext) : KeyValueEntityRepository<AccountSetting>(dataContext)
{
}
