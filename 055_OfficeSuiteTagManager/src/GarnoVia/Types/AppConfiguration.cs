/*
 * Holds the compiled tag-manager rules and the data-layer values written at runtime, and answers
 * typed reads through a ConfigurationView built over both. LoadFrom swaps in newly compiled rules.
 * SetDataLayerVariables applies writes one pair at a time and records the order in which each new
 * key was first accepted. Both methods replace the view, so ReadVar, the TryGet methods and
 * TestRead read the rules and writes current at the time of the call. The test and debug helpers
 * walk rule variables in file order, then the written keys that the rules do not define.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using OfficeSuite.TagManager.GarnoVia.Evaluation;
using OfficeSuite.TagManager.GarnoVia.Rules;
using OfficeSuite.TagManager.GarnoVia.Serialization;

namespace OfficeSuite.TagManager.GarnoVia.Types;

public class AppConfiguration
{
    readonly ITagManagerMonitoring monitoring;
    readonly ITagManagerLogger logger;
    /// <summary>
    /// Written keys in the order they were first accepted. A key is appended only when it was
    /// absent from the old snapshot's writes, so the list holds no duplicates.
    /// </summary>
    readonly List<string> keysInWriteOrder;

    RulesSnapshot rules;
    DataLayerSnapshot dataLayer;
    ConfigurationView view;

    public AppConfiguration(ITagManagerMonitoring monitoring, ITagManagerLogger logger)
    {
        this.monitoring = monitoring
                          ?? throw new ArgumentNullException(nameof(monitoring));

        this.logger = logger
                      ?? throw new ArgumentNullException(nameof(logger));

        keysInWriteOrder = new List<string>();
        rules = RulesSnapshot.NoFile(0);
        dataLayer = DataLayerSnapshot.Empty;
        // The view is built up front so reads work before any LoadFrom call, over an empty data
        // layer and the rules from NoFile(0).
        view = new ConfigurationView(rules, dataLayer, this.monitoring);
    }

    public long ContainerVersionId
    {
        get
        {
            return rules.ContainerVersionId;
        }
    }

    public void LoadFrom(TagManagerConfigJson jsonConfig)
    {
        // Compiles as generation 0; the container version comes from the json. The view is
        // rebuilt over the existing writes, so earlier writes are kept.
        rules = RulesSnapshot.Compile(jsonConfig, generation: 0, logger);
        view = new ConfigurationView(rules, dataLayer, monitoring);
    }

    public void SetDataLayerVariables(IEnumerable<KeyValuePair<string, string>> variables)
    {
        foreach (var (key, value) in variables)
        {
            var next = dataLayer.WithWrite(key, value);
            // Getting the same snapshot instance back means the write changed nothing. The pair is
            // skipped: no log, no view rebuild and no rule checks.
            if (ReferenceEquals(next, dataLayer))
            {
                continue;
            }

            // This check must use the old snapshot, before dataLayer is replaced, because the new
            // snapshot already carries this write.
            var wasFreshKey = !dataLayer.Writes.ContainsKey(key);
            dataLayer = next;
            if (wasFreshKey)
            {
                keysInWriteOrder.Add(key);
            }

            // The view is rebuilt for each accepted write, so the Report call below and any later
            // read see this value.
            view = new ConfigurationView(rules, dataLayer, monitoring);
            logger.LogDebug($"setMTMVar {key} = {value}");

            if (!rules.TryGetVariable(key, out var variableId))
            {
                continue;
            }

            var candidates = rules.Candidates(variableId);
            // A variable with several candidate definitions is reported together with the
            // container version. The first candidate is still the one inspected below.
            if (candidates.Length > 1)
            {
                view.Report($"{key} has more vars. Container version: {ContainerVersionId}");
            }

            var ruleVar = candidates[0];
            // This branch only writes an info log, for a first write to a variable whose first
            // candidate has no enabling triggers but does have disabling triggers. No state
            // changes.
            if (ruleVar.EnablingTriggers.IsEmpty && wasFreshKey)
            {
                if (!ruleVar.DisablingTriggers.IsEmpty)
                {
                    logger.LogInfo(key + " adding default value to var with disabling triggers!!!");
                }
            }
        }
    }

    public string DbgInfo()
    {
        // Written keys that the rules don't define are added to the rules' own variable count.
        // Example: 12 rule variables plus 2 unknown written keys reports vars: 14.
        var missing = keysInWriteOrder.Count(key => !rules.TryGetVariable(key, out _));
        return $"ms triggers: {rules.TriggerCount} vars: {rules.VariableCount + missing} container version: {ContainerVersionId}";
    }

    public void TestAllRead(Action<(string key, string value, List<string> requestedList)> action)
    {
        foreach (var variable in rules.VariableNamesInFileOrder)
        {
            TestRead(variable, action);
        }

        // Keys already handled in the first loop are skipped here, so rule variables are not
        // tested a second time.
        foreach (var key in keysInWriteOrder)
        {
            if (rules.TryGetVariable(key, out _))
            {
                continue;
            }

            TestRead(key, action);
        }
    }

    public void TestRead(string variable, Action<(string key, string value, List<string> requestedList)> action)
    {
        // view.Read fills this list, and it is handed to the callback together with the value.
        var log = new List<string>();
        string value = view.Read(variable, log);
        action((variable, value, log));
    }

    public string ReadVar(string name)
    {
        return view.Read(name);
    }

    public bool TryGetBoolean(string key, out bool result)
    {
        return view.TryGetBool(key, out result);
    }

    public bool TryGetString(string key, out string result)
    {
        return view.TryGetString(key, out result);
    }

    public bool TryGetInt(String key, out int result)
    {
        return view.TryGetInt(key, out result);
    }

    public bool TryGetUInt(String key, out uint result)
    {
        return view.TryGetUInt(key, out result);
    }

    public bool TryGetVersion(String key, out Version result)
    {
        return view.TryGetVersion(key, out result);
    }

    public IEnumerable<KeyValuePair<string, string>> GetDataLayerVariables()
    {
        var result = new Dictionary<string, string>();
        // The result lists only keys written through SetDataLayerVariables, each one looked up in
        // the current snapshot.
        foreach (string key in this.keysInWriteOrder)
        {
            dataLayer.TryGetValue(key, out string value);
            result.Add(key, value);
        }

        return result;
    }
}
