using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using MiraLor;
using OfficeSuite.Settings;
using PDFEditorApp.ViewModels;
using QuareFen.Configuration.LocalStorageSettings;
using Unity;
using Unity.ServiceLocation;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    /// <summary>
    /// The units that the page-preview dialogs (set page size, crop) offer and how a value in one
    /// becomes points (092's PagePreviewDialogViewModelBase); the user's unit is read from the
    /// shared settings through the ServiceLocator.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class PagePreviewUnitsTests : IDisposable
    {
        private class SharedSettingsRepository : SettingsRepository, ISharedSettingsRepository
        {
            public SharedSettingsRepository(string fileName) : base(fileName, true, null) { }
        }

        private class PagePreview : PagePreviewDialogViewModelBase
        {
            public PagePreview() : base(null) { }

            public double ToPoints(double value) => CurrentMeasureUnitToPoints(value);
        }

        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-page-preview-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly SharedSettingsRepository repository;

        public PagePreviewUnitsTests()
        {
            repository = new SharedSettingsRepository(file);
            var container = new UnityContainer();
            container.RegisterInstance<ISharedSettingsRepository>(repository);
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));
        }

        public void Dispose()
        {
            repository.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        [Fact]
        public void The_dialogs_offer_inches_centimetres_millimetres_and_points_and_an_inch_is_72_points()
        {
            Assert.Equal(new List<UnitType> { UnitType.Inch, UnitType.Centimeter, UnitType.Millimeter, UnitType.Point },
                PagePreviewDialogViewModelBase.MeasureUnits.Select(unit => unit.Type).ToList());

            var preview = new PagePreview();
            preview.MeasureUnit = MeasureUnitsManager.UnitsCollection[(int)UnitType.Inch];
            Assert.Equal(72, preview.ToPoints(1), 6);
            preview.MeasureUnit = MeasureUnitsManager.UnitsCollection[(int)UnitType.Millimeter];
            Assert.Equal(28.3465, preview.ToPoints(10), 6);
            preview.MeasureUnit = MeasureUnitsManager.UnitsCollection[(int)UnitType.Point];
            Assert.Equal(12, preview.ToPoints(12), 6);
        }
    }
}
