// Instrument stand-in: the instrument's own state. Its properties come from <store>/instrument.json and the
// command line; its file store is the folder <store>/__MOS__ (instrument paths such as .\__MOS__\proj\<name>,
// separated by '\' only). Licence keys it is sent are kept in <store>/licences.txt; it cannot verify a key, so
// each one is reported with the state "invalid", and a licence property in the configuration is not reported.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace InstrumentStandIn;

internal sealed class Instrument
{
    public const string MosRoot = "__MOS__";
    public const string ProjectsPath = @".\__MOS__\proj";
    public const string AutotestPath = @".\__MOS__\autotest";
    public const string CustomListFile = @".\__MOS__\data\dataFromFile.bin";
    public const string PvModulesFile = @".\__MOS__\data\pv_modules.bin";
    private const int LicenseId = 17;

    public string Store { get; private set; }
    public string Mode { get; private set; } = "ipp";
    public SortedDictionary<int, string> Properties { get; } = new SortedDictionary<int, string>();
    public int ComBufSize { get; private set; } = 4096;
    public int MaxPvModules { get; private set; }
    public int PvModuleRow { get; private set; }
    public int CodePage { get; private set; } = 1250;
    public string CrcMarker { get; private set; } = string.Empty;
    public string SelectedAutotestGroup { get; set; }

    // The measurements the BlackBox mode runs (BlackBoxMode.cs).
    public Dictionary<string, List<string>> Measurements { get; } = new Dictionary<string, List<string>>();

    private string LicenceFile => Path.Combine(Store, "licences.txt");

    // instrument.json: { "mode": "ipp", "properties": { "20": "ID", ... }, "comBufSize": 4096, "maxPvModules": 20, "pvModuleRow": 0 }
    // or, for an older family, { "mode": "text", "properties": { "14": "<profile code>", "6": "<language>" }, "codePage": 1250, "crc": ";!" }.
    // The IPP mode's BlackBox runs the measurements in "measurements": { "1": [1, 2] } (measurement id -> its result ids).
    // Each "<id>=<value>" argument sets a property after the file is read.
    public static Instrument Load(string store, IEnumerable<string> settings)
    {
        var instrument = new Instrument { Store = Path.GetFullPath(store) };
        Directory.CreateDirectory(Path.Combine(instrument.Store, MosRoot));
        var configFile = Path.Combine(instrument.Store, "instrument.json");
        if (File.Exists(configFile))
        {
            using var json = JsonDocument.Parse(File.ReadAllText(configFile));
            var root = json.RootElement;
            if (root.TryGetProperty("mode", out var mode)) instrument.Mode = mode.GetString();
            if (root.TryGetProperty("comBufSize", out var size)) instrument.ComBufSize = size.GetInt32();
            if (root.TryGetProperty("maxPvModules", out var max)) instrument.MaxPvModules = max.GetInt32();
            if (root.TryGetProperty("pvModuleRow", out var row)) instrument.PvModuleRow = row.GetInt32();
            if (root.TryGetProperty("codePage", out var codePage)) instrument.CodePage = codePage.GetInt32();
            if (root.TryGetProperty("crc", out var crc)) instrument.CrcMarker = crc.GetString();
            if (root.TryGetProperty("measurements", out var measurements))
                foreach (var measurement in measurements.EnumerateObject())
                    instrument.Measurements[measurement.Name] = measurement.Value.EnumerateArray().Select(result => result.ToString()).ToList();
            if (root.TryGetProperty("properties", out var properties))
                foreach (var property in properties.EnumerateObject())
                    instrument.Properties[int.Parse(property.Name)] = property.Value.GetString();
        }
        foreach (var setting in settings)
        {
            var pos = setting.IndexOf('=');
            instrument.Properties[int.Parse(setting.Substring(0, pos))] = setting.Substring(pos + 1);
        }
        instrument.Properties.Remove(LicenseId);
        return instrument;
    }

    public List<string> Licences() => File.Exists(LicenceFile) ? File.ReadAllLines(LicenceFile).Where(l => l.Length > 0).ToList() : new List<string>();

    public void AddLicence(string key) => File.AppendAllLines(LicenceFile, new[] { key });

    // The info lines "<id>.<value>", as both INSTR_INFO and the textual I report them.
    public IEnumerable<string> InfoLines()
    {
        var lines = Properties.Select(p => p.Key + "." + p.Value).ToList();
        lines.AddRange(Licences().Select((key, slot) => LicenseId + "." + slot + ":invalid"));
        return lines;
    }

    // Maps an instrument path to the store, or null when it is not a path under __MOS__.
    public string Map(string path)
    {
        if (string.IsNullOrEmpty(path) || path.Contains('/'))
            return null;
        var parts = path.Split('\\', StringSplitOptions.RemoveEmptyEntries).ToList();
        if (parts.Count > 0 && parts[0] == ".")
            parts.RemoveAt(0);
        if (parts.Count == 0 || parts[0] != MosRoot || parts.Any(p => p == "." || p == ".."))
            return null;
        return Path.Combine(new[] { Store }.Concat(parts).ToArray());
    }
}
