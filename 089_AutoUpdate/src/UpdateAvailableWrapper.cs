/*
 * Declares a parameterless void delegate for update-type change notifications.
 */
using AutoUpdate;
using NetSparkle;

namespace AutoUpdate;

public delegate void UpdateTypeChangedDelegate();
