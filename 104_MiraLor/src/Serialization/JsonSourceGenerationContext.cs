using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using QuareFen.Wpf.Controls.Popups.Helpers;
using DocumentLibrary;
using MiraLor.AutoUpdate;
using MiraLor.Controls;
using MiraLor.Models;
using MiraLor.Settings;

namespace MiraLor.Serialization;

[JsonSerializable(typeof(OrderedDictionary<string, string>))]
[JsonSerializable(typeof(IEnumerable<TimeStampServer>))]
[JsonSerializable(typeof(Dictionary<string, InfoPopupState>))]
[JsonSerializable(typeof(Period))]
[JsonSerializable(typeof(HashSet<string>))]
[JsonSerializable(typeof(MSWindowPlacement))]
[JsonSerializable(typeof(Dictionary<string, DateTime>))]
[JsonSerializable(typeof(Dictionary<string, TrialExpiredDialogData>))]
[JsonSerializable(typeof(List<ThemeColorSetSettings2>))]
[JsonSerializable(typeof(List<ThemeFontSetSettings2>))]
[JsonSerializable(typeof(UpdateInfo))]
[JsonSerializable(typeof(Dictionary<InkBrushType, List<PersistedInkBrush>>))]
public partial class JsonSourceGenerationContext : JsonSerializerContext;
