/*
 * Display counters for one win-back surface.
 */
using System.ComponentModel;

namespace MiraLor.Settings
{
    public interface IPdfExtraWinBackDisplaySettings
    {
        /// <summary>
        /// The day defaults to int.MaxValue rather than zero.
        /// </summary>
        [DefaultValue(int.MaxValue)]
        int DisplayDay { get; set; }

        int DisplayCount { get; set; }

        int DisplayCountPerDay { get; set; }
    }
}
