using System.Collections.Generic;
using System.Linq;
using MiraLor.BrivoVia.Features;
#if ACCESS
using Access.AppMode;
#endif
#if EXCEL
using Excel.AppMode;
#endif
#if GS
using GsAppNS.AppMode;
#endif
#if OFFICESUITE
using OfficeSuite.AppMode;
#endif
#if OOBE
using OOBE.AppMode.Purchases;
#endif
#if PDFC
using PDFC.AppMode;
#endif
#if POWERPOINT
using PowerPoint.AppMode;
#endif
#if PRESENTATIONS_CAROUSEL
using PresentationsCarousel.AppMode;
#endif
#if PROJECT
using Project.AppMode;
#endif
#if READER
using Reader.AppMode;
#endif
#if VISIO
using Visio.AppMode;
#endif
#if WORD
using WordAppNS.AppMode;
#endif

namespace MiraLor.AppMode.Purchases
{
	public class UwpPurchaseVerifier : PurchaseVerifier
	{
		protected override IEnumerable<string> PreviousOneOffs
		{
			get { return Enumerable.Empty<string>(); }
		}

		public override string OneOffEdition { get; } = OneOffPremiumFeatures.CurrentOneOffFeature;

		public override string PdfConvertFeature { get; } = "OSP-W-PDF-CONVERT";

		protected override IEnumerable<string> PremiumFeatures { get; } = new List<string>()
		{
			"OSP-W",
			OneOffPremiumFeatures.CurrentOneOffFeature,
		};
	}
}
