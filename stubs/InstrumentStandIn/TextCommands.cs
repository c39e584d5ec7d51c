// Instrument stand-in: the textual commands (one line each, "NAME" or "NAME PARAMS"). Every instrument answers I (its
// info lines) and ? (presence). In the textual mode ("mode": "text") it is one of the older families and also answers
// their commands from its stored lines, UTF-8 files in the store: results.txt holds the result records, separated by
// empty lines; names.txt and pvmodules.txt hold one name or PV module a line. Text goes both ways in the code page
// "codePage" (1250 by default). Replies end as the host reads them (StandardTools.SendCommand), with END 0, or END 1
// on an error, except:
// - MG n: the one name line (the host reads one line);
// - ME n: a record whose last line is OK is sent as it is (the host reads up to that line); others are followed by END 0;
// - MFM, MEX and MAM n get no reply (the host reads none); the line that follows MAM n is that PV module's line.
// With "crc" set (";!" or "_"), each result, name and module line is sent with that marker and the CRC-16 of its bytes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ion.Sdk.Ipp;

namespace InstrumentStandIn;

internal sealed class TextCommands
{
    private const string ResultsFile = "results.txt";
    private const string NamesFile = "names.txt";
    private const string PvModulesFile = "pvmodules.txt";

    private readonly Instrument instrument;
    private int? moduleToReceive;

    public TextCommands(Instrument instrument)
    {
        this.instrument = instrument;
    }

    public Encoding Encoding => Encoding.GetEncoding(instrument.CodePage);

    public List<string> Handle(string request)
    {
        if (request.Length == 0)
            return new List<string>(); // an empty line is no command
        var space = request.IndexOf(' ');
        var name = space < 0 ? request : request.Substring(0, space);
        var text = space < 0 ? string.Empty : request.Substring(space + 1);
        var replies = new List<string>();
        var number = int.TryParse(text, out var n) ? n : 0;
        var ok = true;
        if (moduleToReceive is int module)
        {
            moduleToReceive = null;
            var modules = Lines(PvModulesFile);
            ok = module >= 1 && module <= modules.Count + 1;
            if (ok)
            {
                if (module > modules.Count)
                    modules.Add(request);
                else
                    modules[module - 1] = request;
                Write(PvModulesFile, modules);
            }
        }
        else if (name != "I" && name != "?" && instrument.Mode != "text")
            ok = false;
        else
        {
            switch (name)
            {
                case "I":
                case "SE":
                    replies.AddRange(instrument.InfoLines());
                    break;
                case "?":
                    break;
                case "MD":
                    replies.Add(Records().Count.ToString());
                    break;
                case "MC":
                    replies.Add(Lines(NamesFile).Count.ToString());
                    break;
                case "ME":
                    var records = Records();
                    if (number < 1 || number > records.Count)
                        ok = false;
                    else
                    {
                        replies.AddRange(records[number - 1].Select(WithCrc));
                        if (records[number - 1].Last() == Replies.RecordEnd)
                            return replies;
                    }
                    break;
                case "MG":
                    var names = Lines(NamesFile);
                    if (number >= 1 && number <= names.Count)
                        return new List<string> { WithCrc(names[number - 1]) };
                    ok = false;
                    break;
                case "MJ":
                    Write(ResultsFile, new List<string>());
                    Write(NamesFile, new List<string>());
                    break;
                case "UZ":
                    Write(NamesFile, Lines(NamesFile).Append(text).ToList());
                    break;
                case "MAS":
                    // "MAS <line>;!<CRC>": the CRC is taken over "MAS;" and the line.
                    var marker = text.LastIndexOf(";!");
                    var line = marker < 0 ? null : text.Substring(0, marker);
                    ok = line != null && text.Substring(marker + 2) == Crc("MAS;" + line);
                    if (ok)
                        Write(NamesFile, Lines(NamesFile).Append(line).ToList());
                    break;
                case "MFM":
                case "MEX":
                    return replies;
                case "MAM":
                    moduleToReceive = number;
                    return replies;
                case "MNM":
                    replies.Add(Lines(PvModulesFile).Count.ToString());
                    break;
                case "MM1":
                    var pvModules = Lines(PvModulesFile);
                    ok = number >= 1 && number <= pvModules.Count;
                    if (ok)
                        replies.Add(WithCrc(pvModules[number - 1]));
                    break;
                case "MCP":
                    Write(PvModulesFile, new List<string>());
                    break;
                default:
                    ok = false;
                    break;
            }
        }
        if (!ok)
            replies.Clear();
        replies.Add(ok ? Replies.TextEndOk : Replies.TextEndError);
        return replies;
    }

    private string Crc(string line) => new Crc16().CalculateCrc16(Encoding.GetBytes(line)).ToString("X4");

    private string WithCrc(string line) => instrument.CrcMarker.Length == 0 ? line : line + instrument.CrcMarker + Crc(line);

    private List<string> Lines(string file)
    {
        var path = Path.Combine(instrument.Store, file);
        return File.Exists(path) ? File.ReadAllLines(path).Where(line => line.Length > 0).ToList() : new List<string>();
    }

    private void Write(string file, List<string> lines) => File.WriteAllLines(Path.Combine(instrument.Store, file), lines);

    // The result records: runs of non-empty lines in results.txt.
    private List<List<string>> Records()
    {
        var records = new List<List<string>> { new List<string>() };
        var path = Path.Combine(instrument.Store, ResultsFile);
        foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
        {
            if (line.Length > 0)
                records[records.Count - 1].Add(line);
            else if (records[records.Count - 1].Count > 0)
                records.Add(new List<string>());
        }
        return records.Where(record => record.Count > 0).ToList();
    }
}
