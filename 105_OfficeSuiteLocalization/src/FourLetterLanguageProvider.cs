/*
 * Holds one process-wide language code behind IFourLetterLanguageProvider; the private constructor
 * and Lazy field make Instance the only object, created on first access.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;

namespace OfficeSuite.Localization
{
    public class FourLetterLanguageProvider : IFourLetterLanguageProvider
    {
        private static readonly Lazy<FourLetterLanguageProvider> _Instance = new Lazy<FourLetterLanguageProvider>(() =>
        {
            return new FourLetterLanguageProvider();
        });

        private FourLetterLanguageProvider() { }

        public static FourLetterLanguageProvider Instance => _Instance.Value;

        public string Code
        {
            get; set;
        }
    }
}
