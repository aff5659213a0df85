/*
 * Compare-documents analytics terms kept as enums: the event, its actions and its parameters, all
 * named in lowercase snake case.
 */
namespace MiraLor.Utils.Analytics;

internal enum CompareEvents
{
    compare_documents
}

public enum CompareAction
{
    begin,
    launch,
    cancel,
    error
}

internal enum CompareParams
{
    formatting,
    case_changes,
    tables,
    error_message
}
