/*
 * Keeps one shared object whose settable Code string is read and changed through Instance.
 */
using System;

namespace MiraLor.Localization
{
    public class FourLetterLanguageProvider
    {
        private FourLetterLanguageProvider()
        {
        }

        public static FourLetterLanguageProvider Instance 
        { 
            get { return _Instance.Value; } 
        }

        public string Code { get; set; }

        /// <summary>
        /// Lazy in its default mode builds the object once, on the first read of Instance, even
        /// when threads race.
        /// </summary>
        private static readonly Lazy<FourLetterLanguageProvider> _Instance = new Lazy<FourLetterLanguageProvider>(() =>
        {
            return new FourLetterLanguageProvider();
        });
    }
}
