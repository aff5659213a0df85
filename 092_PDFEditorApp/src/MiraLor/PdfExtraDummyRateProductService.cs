/*
 * Rate product service that always answers false, so it never asks for a product rating.
 */
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.RateService;


namespace MiraLor
{
    class PdfExtraDummyRateProductService : IRateProductService
    {
        public bool ShouldRateProduct()
        {
            return false;
        }
    }
}
