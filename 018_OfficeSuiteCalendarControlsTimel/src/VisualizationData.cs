/*
 * Immutable inputs that VisualizationInfo turns into grid columns and a pixel-per-tick scale.
 */
namespace OfficeSuite.Calendar.Controls.Timeline;

using System;

public record VisualizationData(double TotalWidth, 
DateTime PeriodStart, 
TimeSpan GridColumnTimeSpan, 
double GridColumnWidth,
double GridCellWidth,
double ScaleFactor,
double Dpi,
bool UseLayoutRounding,
DateService DateService);
